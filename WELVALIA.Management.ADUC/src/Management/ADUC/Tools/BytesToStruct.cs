/*
 * Parses a raw DSOBJECTNAMES byte buffer into name and class string pairs. It reads a 16-byte
 * namespace identifier and a 32-bit item count, then each 16-byte entry's flags and two byte
 * offsets. A second pass slices UTF-16 strings out of the buffer at those offsets.
 */
using System;
using System.Text;

namespace WELVALIA.Management.ADUC.Tools
{
    public class ADObject
    {
        public string objectName;
        public string objectClass;

        public override string ToString()
        {
            return objectName + " / " + objectClass;
        }
    }
    public class BytesToStruct
    {
        public static ADObject[] ExtractADObjectsFromDSOBJECTNAMES(byte[] dsObjectNamesBytes)
        {
            DSOBJECTNAMES dsObjectNames = new DSOBJECTNAMES();
            DSOBJECT[] dsObjects = null;
            ADObject[] adObjectResult;

            dsObjectNames.clsidNamespace = new byte[16];
            Array.Copy(dsObjectNamesBytes, dsObjectNames.clsidNamespace, 16);

            dsObjectNames.cItems = BitConverter.ToInt32(dsObjectNamesBytes, 16);
            dsObjects = new DSOBJECT[dsObjectNames.cItems];
            adObjectResult = new ADObject[dsObjectNames.cItems];
            dsObjectNames.aObjects = dsObjects;
            for (int i = 0; i < dsObjects.Length; i++)
            {
                // Entries begin at byte 20, after the 16-byte identifier and 4-byte count. Each
                // entry is four Int32 values: flags, provider flags, name offset and class offset.
                // So entry 2 starts at byte 52.
                int offsetAObject = 20 + 16 * i;
                dsObjects[i] = new DSOBJECT();
                dsObjects[i].dwFlags = BitConverter.ToInt32(dsObjectNamesBytes, offsetAObject);
                dsObjects[i].dwProviderFlags = BitConverter.ToInt32(dsObjectNamesBytes, offsetAObject + 4);
                dsObjects[i].offsetName = BitConverter.ToInt32(dsObjectNamesBytes, offsetAObject + 8);
                dsObjects[i].offsetClass = BitConverter.ToInt32(dsObjectNamesBytes, offsetAObject + 12);
            }

            for (int i = 0; i < adObjectResult.Length; i++)
            {
                adObjectResult[i] = new ADObject();
                // Assumes each class string directly follows its name; subtracting 2 drops the
                // name's UTF-16 terminator. For example, name offset 100 and class offset 140 give
                // 38 bytes, which is 19 characters.
                int objectNameLength = dsObjects[i].offsetClass - dsObjects[i].offsetName - 2;
                adObjectResult[i].objectName = Encoding.Unicode.GetString(dsObjectNamesBytes,
                         dsObjects[i].offsetName, objectNameLength);

                // A class ends where the next entry's name begins, or at the end of the buffer for
                // the last entry, again minus the 2-byte terminator.
                int objectClassLength = (i + 1 == dsObjects.Length ?
                         dsObjectNamesBytes.Length : dsObjects[i + 1].offsetName) -
                         dsObjects[i].offsetClass - 2;
                adObjectResult[i].objectClass = Encoding.Unicode.GetString(dsObjectNamesBytes,
                         dsObjects[i].offsetClass, objectClassLength);
            }
            return adObjectResult;
        }
    }
}
