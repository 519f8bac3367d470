/*
 * Converts DICOM files to bitmap or JPEG files by calling exports of ImageSelector120X64.dll
 * through P/Invoke, and reports the outcome as a bool. Within each family of public overloads, the
 * shorter ones fill in defaults (-1 for both size bounds, 0 for window and level, ratio 100) and
 * forward step by step to the fullest one. Only that fullest overload calls native code. A native
 * result of 1 or more counts as success, and an exception from the call is written to Trace and
 * reported as false.
 */
using System.Runtime.InteropServices;
using System.Security;
using System.Diagnostics;
using System;

namespace BELROREL.DICOMSDK.ImageObjects
{

	public class DICOMToImage
	{
		/// <summary>
		/// File names cross to native code as ANSI strings. Callers read the int result only as "at
		/// least 1 or not".
		/// </summary>
		[DllImport("ImageSelector120X64.dll", CharSet = CharSet.Ansi, EntryPoint = "DicomFileToBitmapFile")]
		[SuppressUnmanagedCodeSecurity]
		static extern int DicomFileToBitmapFile(string dicomFileName, string bmpFileName);

		/// <summary>
		/// Adds two size bounds and a window/level pair, in that order, after the file names.
		/// </summary>
		[DllImport("ImageSelector120X64.dll", CharSet = CharSet.Ansi, EntryPoint = "DicomFileToBitmapFileEx")]
		[SuppressUnmanagedCodeSecurity]
		static extern int DicomFileToBitmapFileEx(
			string dicomFileName, string bmpFileName,
			int maxWidth, int maxHeight, int window, int level);

		/// <summary>
		/// Works like the bitmap entry points but takes a ratio before the size bounds. This entry
		/// point and the Ex one below share a signature and differ only in the export they bind.
		/// </summary>
		[DllImport("ImageSelector120X64.dll", CharSet = CharSet.Ansi, EntryPoint = "DicomFileToJPEGFile")]
		[SuppressUnmanagedCodeSecurity]
		static extern int DicomFileToJPEGFile(
			string dicomFileName, string jpgFileName,
			int ratio, int maxWidth, int maxHeight, int window, int level);

		[DllImport("ImageSelector120X64.dll", CharSet = CharSet.Ansi, EntryPoint = "DicomFileToJPEGFileEx")]
		[SuppressUnmanagedCodeSecurity]
		static extern int DicomFileToJPEGFileEx(
			string dicomFileName, string jpgFileName,
			int ratio, int maxWidth, int maxHeight, int window, int level);


		public static bool ToBitmapFile(string dicomFileName, string bmpFileName)
		{
			System.Diagnostics.Trace.WriteLine(string.Format("Call ToBitmapFile(string dicomFileName:{0}, string bmpFileName:{1})", dicomFileName, bmpFileName));
			try
			{
				// A native 1 or 2 gives true, and 0 or -1 gives false.
				return (DicomFileToBitmapFile(dicomFileName, bmpFileName) >= 1);
			}
			catch (Exception ex)
			{
				// DllImport raises a missing library or entry point as an exception at call time.
				// It is traced here and turned into false.
				Trace.WriteLine(ex);
				return false;
			}
		}

		public static bool ToBitmapFileEx(string dicomFileName, string bmpFileName)
		{
			try
			{
				// Defaults both bounds to -1, and the four-argument overload then adds 0 for
				// window and level.
				return ToBitmapFileEx(dicomFileName, bmpFileName, -1, -1);
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex);
				return false;
			}
		}

		public static bool ToBitmapFileEx(string dicomFileName, string bmpFileName,
			int maxWidth, int maxHeight)
		{
			try
			{
				return ToBitmapFileEx(dicomFileName, bmpFileName, maxWidth, maxHeight, 0, 0);
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex);
				return false;
			}
		}

		public static bool ToBitmapFileEx(string dicomFileName, string bmpFileName,
			int maxWidth, int maxHeight, int window, int level)
		{
			System.Diagnostics.Trace.WriteLine(string.Format("Call ToBitmapFileEx(string dicomFileName:{0}, string bmpFileName:{1}, int maxWidth:{2}, int maxHeight:{3}, int window:{4}, int level:{5})", dicomFileName, bmpFileName, maxWidth, maxHeight, window, level));
			try
			{
				return (DicomFileToBitmapFileEx(dicomFileName, bmpFileName, maxWidth, maxHeight, window, level) >=
				        1);
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex);
				return false;
			}
		}

		/// <summary>
		/// Ratio for the ToJPEGFileEx overloads that take none. ToJPEGFile's two-argument overload
		/// passes the literal 100, so changing this field leaves that overload unaffected.
		/// </summary>
		private static int defaultRatio = 100;

		public static bool ToJPEGFile(string dicomFileName, string jpgFileName)
		{
			return ToJPEGFile(dicomFileName, jpgFileName, 100);
		}

		public static bool ToJPEGFile(string dicomFileName, string jpgFileName, int ratio)
		{
			// Bounds default to -1 here, and the five-argument overload then adds 0 for window and
			// level.
			return ToJPEGFile(dicomFileName, jpgFileName, ratio, -1, -1);
		}

		public static bool ToJPEGFile(string dicomFileName, string jpgFileName,
			int ratio, int maxWidth, int maxHeight)
		{
			return ToJPEGFile(dicomFileName, jpgFileName, ratio, maxWidth, maxHeight, 0, 0);
		}

		public static bool ToJPEGFile(string dicomFileName, string jpgFileName, int ratio,
			int maxWidth, int maxHeight, int window, int level)
		{
			System.Diagnostics.Trace.WriteLine(string.Format("Call ToJPEGFile(string dicomFileName:{0}, string jpgFileName:{1}, int ratio:{2}, int maxWidth:{3},int maxHeight:{4}, int window:{5}, int level:{6})", dicomFileName, jpgFileName, ratio, maxWidth, maxHeight, window, level));
			try
			{
				return (DicomFileToJPEGFile(dicomFileName, jpgFileName, ratio, maxWidth, maxHeight, window, level) >=
				        1);
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex);
				return false;
			}
		}

		public static bool ToJPEGFileEx(string dicomFileName, string jpgFileName)
		{
			return ToJPEGFileEx(dicomFileName, jpgFileName, defaultRatio);
		}

		public static bool ToJPEGFileEx(string dicomFileName, string jpgFileName, int ratio)
		{
			return ToJPEGFileEx(dicomFileName, jpgFileName, ratio, -1, -1);
		}

		/// <summary>
		/// The two ints after the names are bounds here, not ratio and width. For example, (in,
		/// out, 80, 60) resolves to this overload and gives ratio 100 with bounds 80 and 60.
		/// </summary>
		public static bool ToJPEGFileEx(string dicomFileName, string jpgFileName,
			int maxWidth, int maxHeight)
		{
			return ToJPEGFileEx(dicomFileName, jpgFileName, defaultRatio, maxWidth, maxHeight, 0, 0);
		}

		public static bool ToJPEGFileEx(string dicomFileName, string jpgFileName, int ratio,
			int maxWidth, int maxHeight)
		{
			return ToJPEGFileEx(dicomFileName, jpgFileName, ratio, maxWidth, maxHeight, 0, 0);
		}

		/// <summary>
		/// Unlike the other converting methods, this one traces only an exception, not the call
		/// itself.
		/// </summary>
		public static bool ToJPEGFileEx(string dicomFileName, string jpgFileName, int ratio,
			int maxWidth, int maxHeight, int window, int level)
		{
			try
			{
				return (DicomFileToJPEGFileEx(dicomFileName, jpgFileName, ratio, maxWidth, maxHeight, window, level) >=
				        1);
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex);
				return false;
			}
		}
	}

}
