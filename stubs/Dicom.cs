// Stand-in for the BELROREL.DICOM toolkit: managed data set and file classes over the small C++
// shim in native/DicomShim.cpp, which hands all DICOM work to DCMTK.
using System;
using System.Runtime.InteropServices;

namespace BELROREL.DICOM
{
    public class DicomDataSet
    {
    }

    public class DicomDataSetHolder : DicomDataSet, IDisposable
    {
        private const string Native = "BelrorelDicom";

        [DllImport(Native)] private static extern IntPtr DicomNew();
        [DllImport(Native)] private static extern void DicomFree(IntPtr holder);
        [DllImport(Native)] private static extern IntPtr DicomGetString(IntPtr holder, ushort group, ushort element);
        [DllImport(Native)] private static extern int DicomSetString(IntPtr holder, ushort group, ushort element, byte[] value);
        [DllImport(Native)] private static extern int DicomAdd(IntPtr holder, ushort group, ushort element);
        [DllImport(Native)] private static extern int DicomDelete(IntPtr holder, ushort group, ushort element);
        [DllImport(Native)] private static extern int DicomCount(IntPtr holder);
        [DllImport(Native)] private static extern uint DicomTagAt(IntPtr holder, int index);
        [DllImport(Native)] private static extern void DicomCopy(IntPtr target, IntPtr source);
        [DllImport(Native)] protected static extern int DicomReadFile(IntPtr holder, byte[] fileName, int noImage);
        [DllImport(Native)] protected static extern int DicomWriteFile(IntPtr holder, byte[] fileName);
        [DllImport(Native)] protected static extern int DicomConvertTo(IntPtr holder, byte[] transferSyntaxUid);

        public delegate void EnumDelegate(ushort group, ushort element);

        public delegate void EnumStringDelegate(ushort group, ushort element, string value);

        protected IntPtr Handle { get; private set; }

        public DicomDataSetHolder()
        {
            Handle = DicomNew();
        }

        ~DicomDataSetHolder()
        {
            Dispose();
        }

        public void Dispose()
        {
            if (Handle != IntPtr.Zero)
                DicomFree(Handle);
            Handle = IntPtr.Zero;
            GC.SuppressFinalize(this);
        }

        /// <summary>A NUL-terminated UTF-8 text for the shim.</summary>
        protected static byte[] Text(string value)
        {
            return System.Text.Encoding.UTF8.GetBytes((value ?? "") + "\0");
        }

        public string GetString(uint tag)
        {
            return GetString((ushort)(tag >> 16), (ushort)(tag & 0xFFFF));
        }

        public string GetString(ushort group, ushort element)
        {
            var value = DicomGetString(Handle, group, element);
            return value == IntPtr.Zero ? null : Marshal.PtrToStringAnsi(value);
        }

        public bool SetString(uint tag, string value)
        {
            return SetString((ushort)(tag >> 16), (ushort)(tag & 0xFFFF), value);
        }

        public bool SetString(ushort group, ushort element, string value)
        {
            return DicomSetString(Handle, group, element, Text(value)) != 0;
        }

        public bool Add(ushort group, ushort element)
        {
            return DicomAdd(Handle, group, element) != 0;
        }

        public bool Delete(ushort group, ushort element)
        {
            return DicomDelete(Handle, group, element) != 0;
        }

        public void CopyFrom(DicomDataSetHolder other)
        {
            DicomCopy(Handle, other.Handle);
        }

        public void ForEach(EnumDelegate callback)
        {
            foreach (var tag in Tags())
                callback((ushort)(tag >> 16), (ushort)(tag & 0xFFFF));
        }

        public void ForEach(EnumStringDelegate callback)
        {
            foreach (var tag in Tags())
                callback((ushort)(tag >> 16), (ushort)(tag & 0xFFFF), GetString(tag));
        }

        /// <summary>The top-level tags in tag order, taken before any callback can change the set.</summary>
        private uint[] Tags()
        {
            var tags = new uint[DicomCount(Handle)];
            for (var i = 0; i < tags.Length; i++)
                tags[i] = DicomTagAt(Handle, i);
            return tags;
        }
    }

    public class DicomFileHolder : DicomDataSetHolder
    {
        public bool ReadFile(string fileName)
        {
            return DicomReadFile(Handle, Text(fileName), 0) != 0;
        }

        /// <summary>Reads the file up to the pixel data.</summary>
        public bool ReadFileNoImage(string fileName)
        {
            return DicomReadFile(Handle, Text(fileName), 1) != 0;
        }

        public bool WriteFile(string fileName)
        {
            return DicomWriteFile(Handle, Text(fileName)) != 0;
        }

        public bool ConvertTo(string transferSyntaxUid)
        {
            return DicomConvertTo(Handle, Text(transferSyntaxUid)) != 0;
        }
    }
}

namespace BELROREL.DICOM.Dictionary
{
    /// <summary>Tag numbers (group &lt;&lt; 16 | element); callers cast their own values.</summary>
    public enum TAGS
    {
    }

    public enum GROUPS
    {
    }

    public enum ELEMENTS
    {
    }
}
