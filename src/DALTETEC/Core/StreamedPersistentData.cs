/*
 * Key/value snapshot of the game's saved state, written to and read from a stream (the cloud
 * save). Each part writes its values with Set*, under the keys and kinds it uses in
 * EncryptedPlayerPrefs. Set* only fill the snapshot; they do not touch local storage.
 * OverridePersistentData copies every value into PersistentData.Implementation, after which
 * the parts reload their state from local storage.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace DALTETEC.Core
{
    public class StreamedPersistentData
    {
        // Kind codes in the stream.
        private const byte kInt = 0;
        private const byte kFloat = 1;
        private const byte kString = 2;
        private const byte kBool = 3;

        private Dictionary<string, object> values = new Dictionary<string, object>();
        private Stream output;
        private Stream input;

        public void SetOutputStream(Stream stream)
        {
            output = stream;
        }

        public void SetInputStream(Stream stream)
        {
            input = stream;
        }

        public void SetInt(string key, int value)
        {
            values[key] = value;
        }

        public void SetFloat(string key, float value)
        {
            values[key] = value;
        }

        public void SetString(string key, string value)
        {
            values[key] = value;
        }

        public void SetBool(string key, bool value)
        {
            values[key] = value;
        }

        public int GetInt(string key, int defaultValue)
        {
            object value;
            return values.TryGetValue(key, out value) && value is int ? (int)value : defaultValue;
        }

        /// <summary>
        /// Writes the entry count, then key, kind and value of each entry, at the output stream's
        /// position. The count lets Load ignore stale bytes after the end.
        /// </summary>
        public void Save()
        {
            using (BinaryWriter writer = new BinaryWriter(output, Encoding.UTF8, true))
            {
                writer.Write(values.Count);
                foreach (KeyValuePair<string, object> pair in values)
                {
                    writer.Write(pair.Key);
                    object value = pair.Value;
                    if (value is int)
                    {
                        writer.Write(kInt);
                        writer.Write((int)value);
                    }
                    else if (value is float)
                    {
                        writer.Write(kFloat);
                        writer.Write((float)value);
                    }
                    else if (value is string)
                    {
                        writer.Write(kString);
                        writer.Write((string)value);
                    }
                    else
                    {
                        writer.Write(kBool);
                        writer.Write((bool)value);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces all values with those read from the input stream.
        /// </summary>
        public void Load()
        {
            values.Clear();
            using (BinaryReader reader = new BinaryReader(input, Encoding.UTF8, true))
            {
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    string key = reader.ReadString();
                    switch (reader.ReadByte())
                    {
                        case kInt: values[key] = reader.ReadInt32(); break;
                        case kFloat: values[key] = reader.ReadSingle(); break;
                        case kString: values[key] = reader.ReadString(); break;
                        default: values[key] = reader.ReadBoolean(); break;
                    }
                }
            }
        }

        /// <summary>
        /// Writes every value into PersistentData.Implementation with the same key and kind, then saves it.
        /// </summary>
        public void OverridePersistentData()
        {
            PersistentData target = PersistentData.Implementation;
            foreach (KeyValuePair<string, object> pair in values)
            {
                object value = pair.Value;
                if (value is int)
                {
                    target.SetInt(pair.Key, (int)value);
                }
                else if (value is float)
                {
                    target.SetFloat(pair.Key, (float)value);
                }
                else if (value is string)
                {
                    target.SetString(pair.Key, (string)value);
                }
                else
                {
                    target.SetBool(pair.Key, (bool)value);
                }
            }
            target.Save();
        }
    }
}
