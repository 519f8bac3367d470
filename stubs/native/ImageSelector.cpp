// Stand-in for the native DICOM renderer ImageSelector120X64.dll that DICOMToImage calls: renders a
// DICOM file with DCMTK into BMP or JPEG files. Each export returns the number of files written,
// 0 on any failure.
#include "dcmtk/config/osconfig.h"
#include "dcmtk/dcmdata/dctk.h"
#include "dcmtk/dcmimgle/dcmimage.h"
#include "dcmtk/dcmimage/diregist.h"
#include "dcmtk/dcmjpeg/djdecode.h"
#include "dcmtk/dcmjpeg/dipijpeg.h"
#include <algorithm>
#include <cstdio>
#include <string>

// A Windows library takes both separators.
static std::string LocalPath(const char *name)
{
  std::string path = name == NULL ? "" : name;
  std::replace(path.begin(), path.end(), '\\', '/');
  return path;
}

// "<name>.<N><ext>" for frame N (from 1).
static std::string FrameName(const std::string &path, unsigned long frame)
{
  size_t slash = path.rfind('/');
  size_t dot = path.rfind('.');
  if (dot == std::string::npos || (slash != std::string::npos && dot < slash))
    dot = path.size();
  return path.substr(0, dot) + "." + std::to_string(frame + 1) + path.substr(dot);
}

static int Render(const char *dicomFileName, const char *outFileName, bool jpeg, int ratio,
                  int maxWidth, int maxHeight, int window, int level, bool everyFrame)
{
  static bool registered = false;
  if (!registered)
  {
    DJDecoderRegistration::registerCodecs();
    registered = true;
  }
  DicomImage image(LocalPath(dicomFileName).c_str(), CIF_DecompressCompletePixelData);
  if (image.getStatus() != EIS_Normal)
    return 0;
  if (window > 0)
    image.setWindow(level, window);
  else if (image.getWindowCount() > 0)
    image.setWindow(0);
  else
    image.setMinMaxWindow();

  DicomImage *output = &image;
  unsigned long width = image.getWidth();
  unsigned long height = image.getHeight();
  if (maxWidth > 0 && maxHeight > 0 && (width > (unsigned long)maxWidth || height > (unsigned long)maxHeight))
  {
    double factor = std::min((double)maxWidth / width, (double)maxHeight / height);
    output = image.createScaledImage(std::max(1UL, (unsigned long)(width * factor)),
                                     std::max(1UL, (unsigned long)(height * factor)), 1);
    if (output == NULL)
      return 0;
  }

  std::string target = LocalPath(outFileName);
  unsigned long frames = (everyFrame && image.getFrameCount() > 1) ? image.getFrameCount() : 1;
  DiJPEGPlugin plugin;
  plugin.setQuality((unsigned int)ratio);
  int written = 0;
  for (unsigned long frame = 0; frame < frames; frame++)
  {
    std::string name = frames > 1 ? FrameName(target, frame) : target;
    FILE *stream = fopen(name.c_str(), "wb");
    if (stream == NULL)
      break;
    int ok = jpeg ? output->writePluginFormat(&plugin, stream, frame) : output->writeBMP(stream, 24, frame);
    fclose(stream);
    if (!ok)
    {
      remove(name.c_str());
      break;
    }
    written++;
  }
  if (output != &image)
    delete output;
  return written;
}

extern "C" {

int DicomFileToBitmapFile(const char *dicomFileName, const char *bmpFileName)
{
  return Render(dicomFileName, bmpFileName, false, 0, -1, -1, 0, 0, false);
}

int DicomFileToBitmapFileEx(const char *dicomFileName, const char *bmpFileName,
                            int maxWidth, int maxHeight, int window, int level)
{
  return Render(dicomFileName, bmpFileName, false, 0, maxWidth, maxHeight, window, level, true);
}

int DicomFileToJPEGFile(const char *dicomFileName, const char *jpgFileName,
                        int ratio, int maxWidth, int maxHeight, int window, int level)
{
  return Render(dicomFileName, jpgFileName, true, ratio, maxWidth, maxHeight, window, level, false);
}

int DicomFileToJPEGFileEx(const char *dicomFileName, const char *jpgFileName,
                          int ratio, int maxWidth, int maxHeight, int window, int level)
{
  return Render(dicomFileName, jpgFileName, true, ratio, maxWidth, maxHeight, window, level, true);
}

}
