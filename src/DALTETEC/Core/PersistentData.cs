/*
 * The local persistent store behind the game's saved values. Implementation is the backend in
 * use (the game sets an EncryptedPersistentData); synced data is copied into it by kind and key.
 */
namespace DALTETEC.Core
{
    public abstract class PersistentData
    {
        public static PersistentData Implementation;

        public abstract void SetInt(string key, int value);
        public abstract void SetFloat(string key, float value);
        public abstract void SetString(string key, string value);
        public abstract void SetBool(string key, bool value);

        /// <summary>
        /// Flushes the written values to storage.
        /// </summary>
        public abstract void Save();
    }
}
