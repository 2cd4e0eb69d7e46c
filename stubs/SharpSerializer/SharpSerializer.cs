/*
 * Stand-in for Polenter.Serialization.SharpSerializer (the SharpSerializer library), which no package
 * registry here serves. It holds only what the add-ins call: new SharpSerializer(bool binary),
 * Serialize(object, file) and Deserialize(file). It writes a small binary form of its own: null,
 * strings and other IConvertible values, and dictionaries (each with its type name, so Deserialize
 * gives back the same types, e.g. Connector.mSiteDictionary's
 * Dictionary<string, Dictionary<string, string>>). The library's XML mode is not reproduced: either
 * flag writes the binary form.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;

namespace Polenter.Serialization
{
    public class SharpSerializer
    {
        private const byte NullTag = 0, ValueTag = 1, DictionaryTag = 2;

        public SharpSerializer(bool pblnBinarySerialization)
        {
        }

        public void Serialize(object pobjData, string pstrFileName)
        {
            using (BinaryWriter lobjWriter = new BinaryWriter(new FileStream(pstrFileName, FileMode.Create, FileAccess.Write)))
            {
                Write(lobjWriter, pobjData);
            }
        }

        public object Deserialize(string pstrFileName)
        {
            using (BinaryReader lobjReader = new BinaryReader(new FileStream(pstrFileName, FileMode.Open, FileAccess.Read)))
            {
                return Read(lobjReader);
            }
        }

        private static void Write(BinaryWriter pobjWriter, object pobjValue)
        {
            if (pobjValue == null)
            {
                pobjWriter.Write(NullTag);
            }
            else if (pobjValue is IDictionary)
            {
                IDictionary lobjDictionary = (IDictionary)pobjValue;
                pobjWriter.Write(DictionaryTag);
                pobjWriter.Write(pobjValue.GetType().AssemblyQualifiedName);
                pobjWriter.Write(lobjDictionary.Count);
                foreach (DictionaryEntry lobjEntry in lobjDictionary)
                {
                    Write(pobjWriter, lobjEntry.Key);
                    Write(pobjWriter, lobjEntry.Value);
                }
            }
            else if (pobjValue is IConvertible)
            {
                pobjWriter.Write(ValueTag);
                pobjWriter.Write(pobjValue.GetType().AssemblyQualifiedName);
                pobjWriter.Write(Convert.ToString(pobjValue, CultureInfo.InvariantCulture));
            }
            else
            {
                throw new NotSupportedException("SharpSerializer stand-in cannot write " + pobjValue.GetType().FullName);
            }
        }

        private static object Read(BinaryReader pobjReader)
        {
            byte lbytTag = pobjReader.ReadByte();
            if (lbytTag == NullTag)
            {
                return null;
            }
            Type lobjType = Type.GetType(pobjReader.ReadString(), true);
            if (lbytTag == ValueTag)
            {
                return Convert.ChangeType(pobjReader.ReadString(), lobjType, CultureInfo.InvariantCulture);
            }
            int lintCount = pobjReader.ReadInt32();
            IDictionary lobjDictionary = (IDictionary)Activator.CreateInstance(lobjType);
            for (int lintIndex = 0; lintIndex < lintCount; lintIndex++)
            {
                object lobjKey = Read(pobjReader);
                lobjDictionary[lobjKey] = Read(pobjReader);
            }
            return lobjDictionary;
        }
    }
}
