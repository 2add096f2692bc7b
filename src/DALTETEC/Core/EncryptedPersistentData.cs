/*
 * Persistent data backend that stores every value through EncryptedPlayerPrefs under the same
 * key and kind, so code reading EncryptedPlayerPrefs sees what was written here.
 */
namespace DALTETEC.Core
{
    public class EncryptedPersistentData : PersistentData
    {
        public override void SetInt(string key, int value)
        {
            EncryptedPlayerPrefs.SetInt(key, value);
        }

        public override void SetFloat(string key, float value)
        {
            EncryptedPlayerPrefs.SetFloat(key, value);
        }

        public override void SetString(string key, string value)
        {
            EncryptedPlayerPrefs.SetString(key, value);
        }

        public override void SetBool(string key, bool value)
        {
            EncryptedPlayerPrefs.SetBool(key, value);
        }

        public override void Save()
        {
            EncryptedPlayerPrefs.Save();
        }
    }
}
