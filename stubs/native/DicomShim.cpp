// Stand-in for the BELROREL.DICOM toolkit's native core: a thin C interface over DCMTK that the
// managed classes in stubs/Dicom.cs call through DllImport. DCMTK does all DICOM work; OpenJPEG
// encodes JPEG 2000, which DCMTK can't.
#include "dcmtk/config/osconfig.h"
#include "dcmtk/dcmdata/dctk.h"
#include "dcmtk/dcmdata/dcpixseq.h"
#include "dcmtk/dcmdata/dcpxitem.h"
#include "dcmtk/dcmjpeg/djdecode.h"
#include "dcmtk/dcmjpeg/djencode.h"
#include "dcmtk/dcmimage/diregist.h" // colour images for the lossy JPEG encoders
#include <openjpeg.h>
#include <string>
#include <vector>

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

// OpenJPEG writes its codestream through this into memory.
static OPJ_SIZE_T WriteCodestream(void *buffer, OPJ_SIZE_T size, void *out)
{
  std::vector<Uint8> &data = *static_cast<std::vector<Uint8> *>(out);
  data.insert(data.end(), static_cast<Uint8 *>(buffer), static_cast<Uint8 *>(buffer) + size);
  return size;
}

// One frame as a J2K codestream: reversible 5/3 when lossless, else irreversible 9/7 at 10:1.
static bool EncodeFrame(const Uint8 *frame, Uint16 rows, Uint16 columns, Uint16 samples, Uint16 planar,
  Uint16 bitsAllocated, Uint16 bitsStored, Uint16 sign, bool lossless, std::vector<Uint8> &out)
{
  opj_image_cmptparm_t parts[3] = {};
  for (int c = 0; c < samples; c++)
  {
    parts[c].dx = parts[c].dy = 1;
    parts[c].w = columns;
    parts[c].h = rows;
    parts[c].prec = bitsStored;
    parts[c].sgnd = sign;
  }
  opj_image_t *image = opj_image_create(samples, parts, samples == 1 ? OPJ_CLRSPC_GRAY : OPJ_CLRSPC_SRGB);
  if (image == NULL)
    return false;
  image->x1 = columns;
  image->y1 = rows;
  size_t pixels = (size_t)rows * columns;
  Uint32 mask = (1u << bitsStored) - 1;
  for (int c = 0; c < samples; c++)
    for (size_t i = 0; i < pixels; i++)
    {
      size_t index = planar ? c * pixels + i : i * samples + c;
      Uint32 value = (bitsAllocated == 8 ? frame[index] : reinterpret_cast<const Uint16 *>(frame)[index]) & mask;
      image->comps[c].data[i] = sign && (value >> (bitsStored - 1)) ? (OPJ_INT32)value - (1 << bitsStored) : value;
    }
  opj_cparameters_t parameters;
  opj_set_default_encoder_parameters(&parameters);
  parameters.tcp_numlayers = 1;
  parameters.cp_disto_alloc = 1;
  parameters.tcp_rates[0] = lossless ? 0 : 10;
  parameters.irreversible = lossless ? 0 : 1;
  // OpenJPEG refuses an image smaller than 2^(resolutions - 1) either way.
  while (parameters.numresolution > 1 && (rows >> (parameters.numresolution - 1) == 0 || columns >> (parameters.numresolution - 1) == 0))
    parameters.numresolution--;
  opj_codec_t *codec = opj_create_compress(OPJ_CODEC_J2K);
  opj_stream_t *stream = opj_stream_create(OPJ_J2K_STREAM_CHUNK_SIZE, OPJ_FALSE);
  opj_stream_set_write_function(stream, WriteCodestream);
  opj_stream_set_user_data(stream, &out, NULL);
  bool done = opj_setup_encoder(codec, &parameters, image) && opj_start_compress(codec, image, stream)
    && opj_encode(codec, stream) && opj_end_compress(codec, stream);
  opj_stream_destroy(stream);
  opj_destroy_codec(codec);
  opj_image_destroy(image);
  return done;
}

// DCMTK has no JPEG 2000 encoder: every frame goes to OpenJPEG and the codestreams become the
// encapsulated pixel data, after an empty offset table. The pixel data is unchanged on failure.
static bool EncodeJPEG2000(DcmDataset *data, E_TransferSyntax target)
{
  DcmElement *elem = NULL;
  Uint16 rows = 0, columns = 0, samples = 0, planar = 0, bitsAllocated = 0, bitsStored = 0, sign = 0;
  Sint32 frames = 0;
  if (data->findAndGetElement(DCM_PixelData, elem).bad() || data->findAndGetUint16(DCM_Rows, rows).bad()
      || data->findAndGetUint16(DCM_Columns, columns).bad() || data->findAndGetUint16(DCM_BitsAllocated, bitsAllocated).bad())
    return false;
  data->findAndGetUint16(DCM_SamplesPerPixel, samples);
  data->findAndGetUint16(DCM_BitsStored, bitsStored);
  data->findAndGetUint16(DCM_PixelRepresentation, sign);
  if (data->findAndGetSint32(DCM_NumberOfFrames, frames).bad())
    frames = 1;
  if ((bitsAllocated != 8 && bitsAllocated != 16) || bitsStored == 0 || bitsStored > bitsAllocated
      || (samples != 1 && samples != 3) || frames < 1)
    return false;
  DcmPixelData *pixels = static_cast<DcmPixelData *>(elem);
  Uint32 frameSize = 0, fragment = 0;
  if (pixels->getUncompressedFrameSize(data, frameSize).bad())
    return false;
  std::vector<Uint8> frame(frameSize + 1);
  OFString colorModel;
  DcmPixelSequence *sequence = new DcmPixelSequence(DcmTag(DCM_PixelData, EVR_OB));
  sequence->insert(new DcmPixelItem(DcmTag(DCM_Item, EVR_OB)));
  for (Sint32 n = 0; n < frames; n++)
  {
    std::vector<Uint8> codestream;
    // A decoder may change the planar configuration as it decodes, so it is read after the frame.
    bool read = pixels->getUncompressedFrame(data, n, fragment, &frame[0], (Uint32)(frameSize + 1) & ~1u, colorModel).good();
    data->findAndGetUint16(DCM_PlanarConfiguration, planar);
    if (!read || !EncodeFrame(&frame[0], rows, columns, samples, planar, bitsAllocated, bitsStored, sign, target == EXS_JPEG2000LosslessOnly, codestream))
    {
      delete sequence;
      return false;
    }
    if (codestream.size() % 2)
      codestream.push_back(0);
    DcmPixelItem *item = new DcmPixelItem(DcmTag(DCM_Item, EVR_OB));
    item->putUint8Array(&codestream[0], (Uint32)codestream.size());
    sequence->insert(item);
  }
  pixels->putOriginalRepresentation(target, NULL, sequence);
  data->putAndInsertString(DCM_PhotometricInterpretation, colorModel.c_str());
  if (samples > 1)
    data->putAndInsertUint16(DCM_PlanarConfiguration, 0);
  if (target == EXS_JPEG2000)
    data->putAndInsertString(DCM_LossyImageCompression, "01");
  data->updateOriginalXfer();
  return true;
}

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
  // An empty UID would name DCMTK's internal big endian implicit syntax, which can't be written.
  if (*transferSyntaxUid == '\0' || xfer.getXfer() == EXS_Unknown)
    return 0;
  DcmDataset *data = Data(holder);
  if ((xfer.getXfer() == EXS_JPEG2000LosslessOnly || xfer.getXfer() == EXS_JPEG2000) && data->getCurrentXfer() != xfer.getXfer())
    return EncodeJPEG2000(data, xfer.getXfer());
  return data->chooseRepresentation(xfer.getXfer(), NULL).good() && data->canWriteXfer(xfer.getXfer());
}

}
