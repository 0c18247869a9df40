namespace WELVALIA.Management.ADUC.Tools
{
    /// <summary>
    /// The header of the directory objects ADUC hands its extensions (dsclient.h's DSOBJECTNAMES):
    /// the namespace, the item count and one DSOBJECT per item.
    /// </summary>
    public struct DSOBJECTNAMES
    {
        public byte[] clsidNamespace;
        public int cItems;
        public DSOBJECT[] aObjects;
    }

    /// <summary>
    /// One directory object: flags, and the offsets of its ADsPath and class name in the buffer.
    /// </summary>
    public struct DSOBJECT
    {
        public int dwFlags;
        public int dwProviderFlags;
        public int offsetName;
        public int offsetClass;
    }
}
