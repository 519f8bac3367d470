// Stand-in for the BELROREL.DICOM toolkit's native core: a thin C interface over DCMTK that the
// managed classes in stubs/Dicom.cs call through DllImport. DCMTK does all DICOM work.
#include "dcmtk/config/osconfig.h"
#include "dcmtk/dcmdata/dctk.h"
#include "dcmtk/dcmjpeg/djdecode.h"
#include "dcmtk/dcmjpeg/djencode.h"
#include <string>

struct Holder
{
  DcmFileFormat file;
};

static void RegisterCodecs()
{
  static bool done = false;
  if (!done)
  {
    OFLog::configure(OFLogger::ERROR_LOG_LEVEL);
    DJDecoderRegistration::registerCodecs();
    // A conversion changes the pixel representation only: lossy ones keep the SOP instance UID.
    DJEncoderRegistration::registerCodecs(ECC_lossyYCbCr, EUC_never);
    done = true;
  }
}

// A tag that the dictionary doesn't know (a private one without its creator) is kept as text.
static DcmTag Tag(unsigned short group, unsigned short element)
{
  DcmTag tag(group, element);
  if (tag.getEVR() == EVR_UNKNOWN)
    tag.setVR(DcmVR(EVR_LO));
  return tag;
}

static DcmDataset *Data(void *holder) { return static_cast<Holder *>(holder)->file.getDataset(); }

extern "C" {

void *DicomNew() { return new Holder(); }

void DicomFree(void *holder) { delete static_cast<Holder *>(holder); }

// Returns the value (all values, '\'-separated) or NULL where the element is absent. The text
// stays valid until the next call on this thread.
const char *DicomGetString(void *holder, unsigned short group, unsigned short element)
{
  static thread_local std::string value;
  DcmElement *elem = NULL;
  if (Data(holder)->findAndGetElement(DcmTagKey(group, element), elem).bad() || elem == NULL)
    return NULL;
  OFString text;
  elem->getOFStringArray(text);
  value = text.c_str();
  return value.c_str();
}

int DicomSetString(void *holder, unsigned short group, unsigned short element, const char *value)
{
  return Data(holder)->putAndInsertString(Tag(group, element), value).good();
}

int DicomAdd(void *holder, unsigned short group, unsigned short element)
{
  return Data(holder)->insertEmptyElement(Tag(group, element)).good();
}

int DicomDelete(void *holder, unsigned short group, unsigned short element)
{
  return Data(holder)->findAndDeleteElement(DcmTagKey(group, element)).good();
}

int DicomCount(void *holder) { return (int)Data(holder)->card(); }

// The tag (group << 16 | element) of the top-level element at that position, in tag order.
unsigned int DicomTagAt(void *holder, int index)
{
  DcmElement *elem = Data(holder)->getElement((unsigned long)index);
  return elem == NULL ? 0 : ((unsigned int)elem->getGTag() << 16) | elem->getETag();
}

void DicomCopy(void *target, void *source)
{
  static_cast<Holder *>(target)->file = static_cast<Holder *>(source)->file;
}

int DicomReadFile(void *holder, const char *fileName, int noImage)
{
  RegisterCodecs();
  DcmFileFormat &file = static_cast<Holder *>(holder)->file;
  OFCondition status = noImage
    ? file.loadFileUntilTag(fileName, EXS_Unknown, EGL_noChange, DCM_MaxReadLength, ERM_autoDetect, DCM_PixelData)
    : file.loadFile(fileName);
  if (status.bad())
    return 0;
  return file.loadAllDataIntoMemory().good();
}

int DicomWriteFile(void *holder, const char *fileName)
{
  DcmFileFormat &file = static_cast<Holder *>(holder)->file;
  E_TransferSyntax xfer = file.getDataset()->getCurrentXfer();
  if (xfer == EXS_Unknown)
    xfer = EXS_LittleEndianExplicit;
  return file.saveFile(fileName, xfer, EET_ExplicitLength, EGL_recalcGL, EPD_noChange, 0, 0, EWM_updateMeta).good();
}

int DicomConvertTo(void *holder, const char *transferSyntaxUid)
{
  RegisterCodecs();
  DcmXfer xfer(transferSyntaxUid);
  if (xfer.getXfer() == EXS_Unknown)
    return 0;
  DcmDataset *data = Data(holder);
  return data->chooseRepresentation(xfer.getXfer(), NULL).good() && data->canWriteXfer(xfer.getXfer());
}

}
