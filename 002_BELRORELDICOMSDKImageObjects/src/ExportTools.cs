/*
 * Exports a DICOM file as a BMP or JPEG image, an AVI or MP4 movie, or another DICOM file, with
 * the output file's extension choosing the route. Image exports go straight to DICOMToImage. Movie
 * exports first write bitmap frames into an ExportTempPath folder under the application base
 * directory and assemble them into an AVI with AviManager. For MP4, that AVI is then handed to a
 * batch file and X264.exe from a Tools folder. Failures come back as false, with a message left in
 * the static ErrorDescription and echoed to console and Trace by WriteLine. The temporary folder,
 * its fixed Temp.* names and ErrorDescription are shared by every call.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Drawing;
using BELROREL.DICOM;
using BELROREL.DICOM.Dictionary;
using BELROREL.DICOMSDK.Common;
using RDWePlus4.Tools.AviFile;

namespace BELROREL.DICOMSDK.ImageObjects
{
	public class ExportTools
	{
		/// <summary>
		/// Uses the description|pattern pairs of the file-dialog filter format. The last entry
		/// matches any name: ExportToImage rejects such names, while ImageFile.SaveToFile writes
		/// them as DICOM.
		/// </summary>
		public static string ExportFileFilter
			= "DICOM files(*.dcm,*.emi)|*.dcm;*.emi|BMP Files(*.bmp)|*.bmp|JPEG Files(*.jpg)|*.jpg|Avi Files(*.avi)|*.avi|MPEG Files(*.mp4)|*.mp4|All Files as DICOM(*.*)|*.*";

		/// <summary>
		/// ExportToImage and ExportToMove reset this to empty at their start. ExportToDicom only
		/// sets it on failure, so after a successful DICOM export it can still hold an earlier
		/// message.
		/// </summary>
		public static string ErrorDescription = "";

		/// <param name="inFileName">输入影像文件名，必须是DICOM图像文件</param>
		/// <param name="outFileName">输出影像文件名。后缀名必须是：
		/// JPG, BMP 其中的一种，否则返回false</param>
		/// <param name="maxWidth">导出影像文件宽度，-1 以原始文件为准</param>
		/// <param name="maxHeight">导出影像文件高度，-1 以原始文件为准</param>
		public static bool ExportToImage(string inFileName, string outFileName, int maxWidth, int maxHeight)
		{
			Trace.WriteLine("Call ExportToImage(string inFileName:" + inFileName + ", string outFileName:" + outFileName
			                + ", int maxWidth:" + maxWidth + ", int maxHeight:" + maxHeight + ")");
			var result = false;
			ErrorDescription = "";
			// The source is checked before anything is written, so a missing input fails without
			// touching the output.
			if (!File.Exists(inFileName))
			{
				ErrorDescription = string.Format("Input File Name [{0}] is not exist.", inFileName);
				WriteLine(ErrorDescription);
				return false;
			}
			var outFilePath = Path.GetFullPath(outFileName);
			// Rejects an output name that resolves to an existing directory. The output file
			// itself does not need to exist.
			if (Directory.Exists(outFilePath))
			{
				ErrorDescription = string.Format("Output Path [{0}] is not exist.", outFilePath);
				WriteLine(ErrorDescription);
				return false;
			}
			var extName = Path.GetExtension(outFileName);
			// The extension is trimmed and upper-cased, so ".Jpg" matches the JPEG case. ".jpeg"
			// matches nothing and returns false.
			if (extName != null)
				switch (extName.Trim().ToUpper())
				{
					case ".JPG":
						// The four-int overload is used here, so maxWidth and maxHeight are size
						// bounds and the JPEG ratio stays at the default 100.
						result = DICOMToImage.ToJPEGFileEx(inFileName, outFileName, maxWidth, maxHeight);
						break;
					case ".BMP":
						result = DICOMToImage.ToBitmapFileEx(inFileName, outFileName, maxWidth, maxHeight);
						break;
					default:
						ErrorDescription = string.Format("Unknown Output Extension");
						WriteLine(ErrorDescription);
						return false;
				}
			// Blank lines frame the success/fail line in the console and Trace output. The
			// returned value is the converter's own result.
			WriteLine("");
			if (result)
				WriteLine(string.Format("Export File {0} To {1} Success", inFileName, outFileName));
			else
				WriteLine(string.Format("Export File {0} To {1} Fail", inFileName, outFileName));
			WriteLine("");
			WriteLine("");
			return result;
		}


		/// <param name="inFileName">输入影像文件名，必须是DICOM图像文件</param>
		/// <param name="outFileName">输出影像文件名。后缀名必须是：
		/// AVI, MP4 其中的一种，否则返回false</param>
		/// <param name="frameRate">帧率</param>
		/// <param name="maxWidth">导出影像文件宽度，-1 以原始文件为准</param>
		/// <param name="maxHeight">导出影像文件高度，-1 以原始文件为准</param>
		public static bool ExportToMove(string inFileName, string outFileName, double frameRate, int maxWidth,
			int maxHeight)
		{
			Trace.WriteLine(string.Format(
				"Call ExportToMove(string inFileName:{0}, string outFileName:{1}, double frameRate:{2}, int maxWidth:{3}, int maxHeight:{4})",
				inFileName, outFileName, frameRate, maxWidth, maxHeight));
			var result = false;
			ErrorDescription = "";
			if (!File.Exists(inFileName))
			{
				ErrorDescription = string.Format("Input File Name [{0}] is not exist.", inFileName);
				WriteLine(ErrorDescription);
				return false;
			}
			var outFilePath = Path.GetFullPath(outFileName);
			if (Directory.Exists(outFilePath))
			{
				ErrorDescription = string.Format("Output Path [{0}] is not exist.", outFilePath);
				WriteLine(ErrorDescription);
				return false;
			}
			var extName = Path.GetExtension(outFileName);
			if (extName != null)
				switch (extName.Trim().ToUpper())
				{
					case ".AVI":

						// CreateAVIFileByBMP empties the temporary folder and then builds the AVI
						// from the bitmap frames it writes there.
						result = CreateAVIFileByBMP(inFileName, outFileName, frameRate, maxWidth, maxHeight);
						break;

					case ".MP4":
						// The intermediate AVI sits in the shared temporary folder and is deleted
						// up front. File.Delete does not fail when the file is absent.
						var tempFileName = CreateTempPath() + "\\Temp.avi";
						File.Delete(tempFileName);
						result = CreateAVIFileByBMP(inFileName, tempFileName, frameRate, maxWidth, maxHeight);
						if (result)
						{
							// Success is judged by whether the MP4 exists afterwards, since the
							// converter reports nothing back; an older file at that path is
							// deleted first so that it can't count.
							File.Delete(outFilePath);
							ConvertToMove(tempFileName, outFilePath);
							result = File.Exists(outFileName);
						}
						break;

					// Unlike ExportToImage, this case does not return early, so the fail line is
					// still written before false is returned.
					default:
						ErrorDescription = string.Format("Unknown Output Extension");
						WriteLine(ErrorDescription);
						break;
				}
			WriteLine("");
			if (result)
				WriteLine(string.Format("Export File {0} To {1} Success", inFileName, outFileName));
			else
				WriteLine(string.Format("Export File {0} To {1} Fail", inFileName, outFileName));
			WriteLine("");
			WriteLine("");
			return result;
		}

		/// <summary>
		/// Runs Tools\ConvertAVI.bat from the base directory with three quoted arguments: the
		/// X264.exe path, the AVI path and the MP4 path. If either tool file is absent it does
		/// nothing, and the caller then finds no output file.
		/// </summary>
		private static void ConvertToMove(string aviFileName, string moveFileName)
		{
			Trace.WriteLine(string.Format("Call ConvertToMove(string aviFileName:{0}, string moveFileName:{1})",
				aviFileName, moveFileName));

			var x264PathName = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\') + "\\Tools\\X264.exe";
			var fileoName = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\') + "\\Tools\\ConvertAVI.bat";

			if (File.Exists(x264PathName) && File.Exists(fileoName))
			{
				// UseShellExecute must be false for standard input and output to be redirected and
				// for CreateNoWindow to apply.
				var psi =
					new ProcessStartInfo(fileoName, "\"" + x264PathName + "\" \"" + aviFileName + "\" \"" + moveFileName +
					                                "\"")
					{
						WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
						UseShellExecute = false,
						RedirectStandardInput = true,
						RedirectStandardOutput = true,
						CreateNoWindow = true
					};
				Trace.WriteLine(
					string.Format("Run Process: {0} \"{1}\" \"{2}\" \"{3}\"", fileoName, x264PathName, aviFileName,
						moveFileName));
				// Blocks until the batch file ends. Its exit code is not checked, because
				// ExportToMove judges success by the output file instead.
				Process.Start(psi).WaitForExit();
			}
		}

		/// <summary>
		/// Writes Temp.bmp through DICOMToImage into the temporary folder, then takes every .bmp
		/// found there as a frame. A single file is used as it is. With several files, each is
		/// placed by the number after the last dot of its name, so "Temp.3" goes to index 2, and
		/// the names must run from 1 to the file count. A name without such a number leaves
		/// TryParse at 0, and the index -1 then throws.
		/// </summary>
		private static bool CreateAVIFileByBMP(string inFileName, string outFileName, double frameRate, int width,
			int height)
		{
			Trace.WriteLine(string.Format(
				"Call CreateAVIFileByBMP(string inFileName:{0}, string outFileName:{1}, double frameRate:{2}, int width:{3}, int height:{4})",
				inFileName, outFileName, frameRate, width, height));
			var result = false;
			// The folder is emptied first so that the *.bmp scan below cannot pick up frames from
			// an earlier export.
			var tempPath = CreateTempPath();
			//删除文件夹里已有文件
			foreach (var file in Directory.GetFiles(tempPath, "*.*"))
				File.Delete(file);
			

			var srcFileName = tempPath + "\\Temp.bmp";
			//生成临时bmp文件
			result = DICOMToImage.ToBitmapFileEx(inFileName, srcFileName, width, height);
			

			//生成avi
			var files = Directory.GetFiles(tempPath, "*.bmp");
			string[] sortFiles = new string[files.Length];
			if (files.Length > 1)
			{
				foreach (var file in files)
				{
					var filenameWO = Path.GetFileNameWithoutExtension(file);
					if (filenameWO != null)
					{
						var numArr = filenameWO.Split('.');
						int sortid;
						int.TryParse(numArr[numArr.Length - 1], out sortid);
						sortFiles[sortid - 1] = file;
					}
				}
			}
			else
				sortFiles = files;

			// The AVI is built only from the frames of a successful bitmap step.
			if (result)
				CreateAvi(sortFiles, frameRate, outFileName);
			// Returns the bitmap step's result. An exception thrown inside CreateAvi is not caught
			// here and passes to the caller of ExportToMove.
			Trace.WriteLine("End CreateAVIFileByBMP");
			return result;
		}

		/// <summary>
		/// The first image fixes the stream format through AddVideoStream, and the remaining images
		/// are appended in array order. Each Bitmap is disposed right after use, so only one frame
		/// file is open at a time. An empty array makes the first index throw, and the finally
		/// block still closes the AVI manager.
		/// </summary>
		private static void CreateAvi(string[] imageFiles, double frameRate, string outFileName)
		{
			Trace.WriteLine("Call CreateAvi(string[] imageFiles:" + imageFiles.Length + ",double frameRate:" + frameRate +
			                ",string outFileName:" + outFileName + ")");
			var manager = new AviManager(outFileName, false);
			try
			{
				var firstFrame = new Bitmap(imageFiles[0]);
				var videostream = manager.AddVideoStream(true, frameRate, firstFrame);
				firstFrame.Dispose();
				for (var i = 1; i < imageFiles.Length; i++)
				{
					Trace.WriteLine(string.Format("AddFrame To Avi({1}/{2}), FileName:{0}", imageFiles[i], i,
						imageFiles.Length));
					var image = new Bitmap(imageFiles[i]);
					videostream.AddFrame(image);
					image.Dispose();
				}
			}
			finally
			{
				manager.Close();
			}
			Trace.WriteLine("End Create Avi File");
		}

		/// <summary>
		/// Mirrors CreateAVIFileByBMP, but writes Temp.jpg frames at ratio 80 and collects them by
		/// *.jpg. The numbering rule for several frames is the same.
		/// </summary>
		private static bool CreateAVIFileByJPEG(string inFileName, string outFileName, double frameRate, int width,
			int height)
		{
			var result = false;
			var tempPath = CreateTempPath();

			//删除文件夹里已有文件
			foreach (var file in Directory.GetFiles(tempPath, "*.*"))
				File.Delete(file);

			//生成临时jpg文件
			var srcFileName = tempPath + "\\Temp.jpg";
			result = DICOMToImage.ToJPEGFileEx(inFileName, srcFileName, 80, width, height);

			//生成avi
			var files = Directory.GetFiles(tempPath, "*.jpg");
			string[] sortFiles = new string[files.Length];
			if (files.Length > 1)
			{
				foreach (var file in files)
				{
					var filenameWO = Path.GetFileNameWithoutExtension(file);
					if (filenameWO != null)
					{
						var numArr = filenameWO.Split('.');
						int sortid;
						int.TryParse(numArr[numArr.Length - 1], out sortid);
						sortFiles[sortid - 1] = file;
					}
				}
			}
			else
				sortFiles = files;

			if (result)
				CreateAvi(sortFiles, frameRate, outFileName);

			return result;
		}

		/// <summary>
		/// Returns ExportTempPath under the application base directory, creating it on first use.
		/// Every caller gets this one folder.
		/// </summary>
		private static string CreateTempPath()
		{
			var tempPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ExportTempPath");
			if (!Directory.Exists(tempPath))
				Directory.CreateDirectory(tempPath);
			return tempPath;
		}

		/// <param name="inFileName">输入影像文件名，必须是DICOM图像文件</param>
		/// <param name="outFileName">输出DICOM图像文件名</param>
		/// <param name="transferSyntax">传输语法</param>
		/// <param name="anonymous">是否脱密</param>
		/// <param name="deletePrivateTags">是否删除私有元素</param>
		public static bool ExportToDicom(string inFileName, string outFileName, string transferSyntax, bool anonymous,
			bool deletePrivateTags)
		{
			Trace.WriteLine("Call ExportToDicom(string inFileName:" + inFileName + ", string outFileName:" + outFileName
			                + ",string transferSyntax:" + transferSyntax + ", bool anonymous:" + anonymous +
			                ", bool deletePrivateTags = " + deletePrivateTags + " )");
			// ImageFile leaves LocalFileName null when the file is missing or cannot be read, and
			// this check catches that case.
			var file = new ImageFile(inFileName);
			if (string.IsNullOrWhiteSpace(file.LocalFileName))
			{
				ErrorDescription = string.Format("Unknown Input File");
				WriteLine(ErrorDescription);
				return false;
			}
			// Both steps act on the data set read into the ImageFile before it is saved.
			if (anonymous)
				file.Anonymous();
			if (deletePrivateTags)
				file.DeletePrivateTags();
			bool result;
			// With a syntax UID, the data set is converted to that syntax first. Otherwise it is
			// written in its current form.
			if (!string.IsNullOrEmpty(transferSyntax))
				result = file.SaveToFile(outFileName, TransferSyntax.GetSupportedTransferSyntax(transferSyntax));
			else
				result = file.SaveToFile(outFileName);
			// The check compares patient ID and study, series and instance UIDs between input and
			// output. Anonymising replaces those values, so the check runs only without it.
			if (result && !anonymous)
				result = ImageFile.CheckConforming(inFileName, outFileName);
			return result;
		}

		/// <summary>
		/// Echoes each message to the console and to Trace.
		/// </summary>
		private static void WriteLine(string msg)
		{
			Console.WriteLine(msg);
			Trace.WriteLine(msg);
		}
	}
}
