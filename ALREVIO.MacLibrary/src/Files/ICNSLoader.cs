/*
 * Reads an ICNS icon file into a single System.Drawing Bitmap, using the first element, in table
 * or file order, that decodes and has a matching mask. CreateImageFromICNS splits the file into
 * ICNSElement records, either from a table of contents or by walking headers to the end, and hands
 * each one to CreateImageFromElementWithMask. That method decodes pixels through
 * GetImageFromElement and finds the paired mask through GetImageMaskTypeFromElement and
 * GetMaskFromElement. It expands 8-, 4- and 1-bit pixels to four bytes each through the static
 * colour tables and writes the mask into the alpha byte, then GetImageFromByteArray copies the
 * buffer into a bitmap and swaps red and blue. GetICNSInfo and InitImageInfo supply the dimensions
 * and buffer sizes every step relies on; failures surface as false or null, and only
 * CreateImageFromICNS logs exceptions.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;
using ALREVIO.ProgramShell;
using System.Collections.Generic;

namespace ALREVIO.MacLibrary.Files
{
    /// <summary>
    /// Holds no instance state: every member is static and CreateImageFromICNS is the only public
    /// one, so each load works on locals passed between the private steps.
    /// </summary>
    class ICNSLoader
    {
        #region Structures

        /// <summary>
        /// One element of the file: its 8-byte header split into type and length, plus the bytes
        /// that follow it.
        /// </summary>
        private struct ICNSElement
        {
            /// <summary>
            /// Four-byte code built big-endian by ReadUnaligned and compared against the integer
            /// constants below; when a table of contents is present, the type comes from the table
            /// and the element's own header is discarded.
            /// </summary>
            public UInt32 elementType;
            /// <summary>
            /// Length of the payload only: the header's length field minus ELEMENT_HEADER_SIZE, so
            /// a field of 1032 gives 1024.
            /// </summary>
            public UInt32 elementSize;
            /// <summary>
            /// Filled by ReadElementData and may be shorter than elementSize when the file ends
            /// early; decoders bound their copies by data.Length or rely on their catch blocks.
            /// </summary>
            public byte[] data;
        }

        /// <summary>
        /// Working pixel buffer for one image or mask. InitImageInfo sizes it from the type,
        /// decoders fill it, and by the time GetImageFromByteArray runs it holds four bytes per
        /// pixel in red, green, blue, alpha order.
        /// </summary>
        private struct ICNSImageInfo
        {
            public UInt32 imageWidth;
            public UInt32 imageHeight;

            /// <summary>
            /// imageChannels times imagePixelDepth is the bits per pixel that the mask and
            /// conversion code test against 1, 8 and 32.
            /// </summary>
            public byte imageChannels;
            public UInt16 imagePixelDepth;

            /// <summary>
            /// Byte count InitImageInfo computed for data; GetImageFromElement compares it with
            /// elementSize to tell run-length payloads from raw ones.
            /// </summary>
            public UInt64 imageDataSize;

            /// <summary>
            /// Allocated zero-filled by InitImageInfo, so any byte a decoder never writes stays 0.
            /// </summary>
            public byte[] data;
        }

        /// <summary>
        /// One entry of the indexed colour tables; its three bytes are copied straight into a
        /// pixel's red, green and blue.
        /// </summary>
        private struct icns_colormap_rgb_t
        {
            public byte r;
            public byte g;
            public byte b;
        }

        /// <summary>
        /// Fixed description of one element type as GetICNSInfo reports it, before any buffer is
        /// allocated.
        /// </summary>
        private struct ICNSInfo
        {
            public UInt32 iconType;
            /// <summary>
            /// The 1-bit types set both isImage and isMask, because the same code names the image
            /// and its mask.
            /// </summary>
            public Boolean isImage;
            public Boolean isMask;
            public UInt32 iconWidth;
            public UInt32 iconHeight;
            public byte iconChannels;
            /// <summary>
            /// Bits per channel, while iconBitDepth is bits per whole pixel: a 32-bit type has 4
            /// channels of 8 and a bit depth of 32.
            /// </summary>
            public UInt16 iconPixelDepth;
            public UInt16 iconBitDepth;
            /// <summary>
            /// Pixel count times bit depth divided by 8, set by GetICNSInfo after its switch.
            /// </summary>
            public UInt64 iconRawDataSize;
        }

        #endregion

        #region Constants
        
        /// <summary>
        /// Each constant is a four-byte type code read as a big-endian integer, matching how
        /// ReadUnaligned builds elementType.
        /// </summary>
        private const int ICNS_TABLE_OF_CONTENTS       =1414480672;
        private const int ICNS_ICON_VERSION            =1768123990;
        
        /* Deprecated */
        private const int ICNS_1024x1024_32BIT_ARGB_DATA     =1768108336;
        private const int ICNS_512x512_32BIT_ARGB_DATA       =1768108089;
        private const int ICNS_256x256_32BIT_ARGB_DATA       =1768108088;
        private const int ICNS_128X128_32BIT_DATA            =1769222962;
        private const int ICNS_128X128_8BIT_MASK             =1949855083;
	
        private const int ICNS_48x48_1BIT_DATA               =1768122403;
        private const int ICNS_48x48_4BIT_DATA               =1768122420;
        private const int ICNS_48x48_8BIT_DATA               =1768122424;
        private const int ICNS_48x48_32BIT_DATA              =1768436530;
        /// <summary>
        /// Has the same value as ICNS_48x48_1BIT_DATA, so a 1-bit image and its 1-bit mask are
        /// found in the same element; GetMaskFromElement takes the second half when the element is
        /// twice the image size.
        /// </summary>
        private const int ICNS_48x48_1BIT_MASK               =1768122403;
        private const int ICNS_48x48_8BIT_MASK               =1748528491;
	
        private const int ICNS_32x32_1BIT_DATA               =1229147683;
        private const int ICNS_32x32_4BIT_DATA               =1768123444;
        private const int ICNS_32x32_8BIT_DATA               =1768123448;
        private const int ICNS_32x32_32BIT_DATA              =1768698674;
        /// <summary>
        /// Same value as ICNS_32x32_1BIT_DATA, giving the same image-plus-mask pairing as the 48x48
        /// 1-bit mask.
        /// </summary>
        private const int ICNS_32x32_1BIT_MASK               =1229147683;
        private const int ICNS_32x32_8BIT_MASK               =1815637355;
        
        private const int ICNS_16x16_1BIT_DATA               =1768125219;
        private const int ICNS_16x16_4BIT_DATA               =1768125236;
        private const int ICNS_16x16_8BIT_DATA               =1768125240;
        private const int ICNS_16x16_32BIT_DATA              =1769157426;
        /// <summary>
        /// Same value as ICNS_16x16_1BIT_DATA.
        /// </summary>
        private const int ICNS_16x16_1BIT_MASK               =1768125219;
        private const int ICNS_16x16_8BIT_MASK               =1933077867;
	
        private const int ICNS_16x12_1BIT_DATA               =1768123683;
        private const int ICNS_16x12_4BIT_DATA               =1768123700;
        /// <summary>
        /// Same value as ICNS_16x12_1BIT_DATA.
        /// </summary>
        private const int ICNS_16x12_1BIT_MASK               =1768123683;
        private const int ICNS_16x12_8BIT_DATA               =1768123704;
        
        /* Deprecating */
        private const int ICNS_32x32_1BIT_ICON              =1229147982;
        
        /* Alternate */
        private const int ICNS_TILE_VARIANT                 =1953066085;
        /// <summary>
        /// The variant codes and ICNS_32x32_1BIT_ICON appear in no switch or test in this class, so
        /// elements of those types fail in GetImageFromElement and yield no bitmap.
        /// </summary>
        private const int ICNS_ROLLOVER_VARIANT             =1870030194;
        private const int ICNS_DROP_VARIANT                 =1685221232;
        private const int ICNS_OPEN_VARIANT                 =1869636974;
        private const int ICNS_OPEN_DROP_VARIANT            =1868853872;
	
        /* Constants */
        private const int ICNS_BYTE_BITS                    =8;
        private const int ICNS_NULL_DATA                    =0;
        private const int ICNS_NULL_MASK                    =0;
        
        /// <summary>
        /// An element header is a 4-byte type followed by a 4-byte length that counts the header
        /// itself, which is why every length read subtracts this.
        /// </summary>
        private const int ELEMENT_HEADER_SIZE               =8;

        #endregion

        #region Main ICNS Header Info

        /// <summary>
        /// Maps a type code to width, height, channel count and depths from a fixed table, then
        /// derives the raw byte size. Unknown codes return false with only iconType set; the
        /// table-of-contents and version codes return true but with zero dimensions, which
        /// InitImageInfo then rejects.
        /// </summary>
        private static Boolean GetICNSInfo(UInt32 iconType, out ICNSInfo iconInfo)
        {
            //check if this is image or mask
            iconInfo = new ICNSInfo();
            iconInfo.iconType = iconType;
            
            switch (iconType)
            {
                // Non-pixel elements: every size stays 0, so iconRawDataSize also comes out 0.
                case ICNS_TABLE_OF_CONTENTS:
                    iconInfo.isImage = false;
                    iconInfo.isMask = false;
                    
                    iconInfo.iconWidth = 0;
                    iconInfo.iconHeight = 0;
                    
                    iconInfo.iconChannels = 0;
                    iconInfo.iconPixelDepth = 0;
                    iconInfo.iconBitDepth = 0;

                    break;
                case ICNS_ICON_VERSION:
                    iconInfo.isImage = false;
                    iconInfo.isMask = false;
                    
                    iconInfo.iconWidth = 0;
                    iconInfo.iconHeight = 0;
                    
                    iconInfo.iconChannels = 0;
                    iconInfo.iconPixelDepth = 0;
                    iconInfo.iconBitDepth = 0;
                    break;
                // Four 8-bit channels; GetImageFromElement does not call InitImageInfo for the
                // three largest 32-bit types but shares their bytes as they are.
                case ICNS_1024x1024_32BIT_ARGB_DATA:
                    iconInfo.isImage = true;
                    iconInfo.isMask = false;
                    
                    iconInfo.iconWidth = 1024;
                    iconInfo.iconHeight = 1024;
                    
                    iconInfo.iconChannels = 4;
                    iconInfo.iconPixelDepth = 8;
                    iconInfo.iconBitDepth = 32;

                    break;
                case ICNS_512x512_32BIT_ARGB_DATA:
                    iconInfo.isImage = true;
                    iconInfo.isMask = false;
                    
                    iconInfo.iconWidth = 512;
                    iconInfo.iconHeight = 512;
                    
                    iconInfo.iconChannels = 4;
                    iconInfo.iconPixelDepth = 8;
                    iconInfo.iconBitDepth = 32;
                    break;
                case ICNS_256x256_32BIT_ARGB_DATA:
                    iconInfo.isImage = true;
                    iconInfo.isMask = false;
                    
                    iconInfo.iconWidth = 256;
                    iconInfo.iconHeight = 256;
                    
                    iconInfo.iconChannels = 4;
                    iconInfo.iconPixelDepth = 8;
                    iconInfo.iconBitDepth = 32;
                    break;
                // 128x128 uses the same 32-bit layout as the smaller 32-bit types and is decoded
                // by the same run-length or raw code.
                case ICNS_128X128_32BIT_DATA:
                    iconInfo.isImage = true;
                    iconInfo.isMask = false;
                    
                    iconInfo.iconWidth = 128;
                    iconInfo.iconHeight = 128;
                    
                    iconInfo.iconChannels = 4;
                    iconInfo.iconPixelDepth = 8;
                    iconInfo.iconBitDepth = 32;
                    break;
                case ICNS_48x48_32BIT_DATA:
                    iconInfo.isImage = true;
                    iconInfo.isMask = false;
                    
                    iconInfo.iconWidth = 48;
                    iconInfo.iconHeight = 48;
                    
                    iconInfo.iconChannels = 4;
                    iconInfo.iconPixelDepth = 8;
                    iconInfo.iconBitDepth = 32;

                    break;
                case ICNS_32x32_32BIT_DATA:
                    iconInfo.isImage = true;
                    iconInfo.isMask = false;
                    
                    iconInfo.iconWidth = 32;
                    iconInfo.iconHeight = 32;
                    
                    iconInfo.iconChannels = 4;
                    iconInfo.iconPixelDepth = 8;
                    iconInfo.iconBitDepth = 32;

                    break;
                case ICNS_16x16_32BIT_DATA:
                    iconInfo.isImage = true;
                    iconInfo.isMask = false;
                    
                    iconInfo.iconWidth = 16;
                    iconInfo.iconHeight = 16;
                    
                    iconInfo.iconChannels = 4;
                    iconInfo.iconPixelDepth = 8;
                    iconInfo.iconBitDepth = 32;

                    break;
                // Masks are a single 8-bit channel, one alpha byte per pixel, so a 128x128 mask is
                // 16384 bytes.
                case ICNS_128X128_8BIT_MASK:
                    iconInfo.isImage = false;
                    iconInfo.isMask = true;
                    
                    iconInfo.iconWidth = 128;
                    iconInfo.iconHeight = 128;
                    
                    iconInfo.iconChannels = 1;
                    iconInfo.iconPixelDepth = 8;
                    iconInfo.iconBitDepth = 8;

                    break;
                case ICNS_48x48_8BIT_MASK:
                    iconInfo.isImage = false;
                    iconInfo.isMask = true;
                    
                    iconInfo.iconWidth = 48;
                    iconInfo.iconHeight = 48;
                    
                    iconInfo.iconChannels = 1;
                    iconInfo.iconPixelDepth = 8;
                    iconInfo.iconBitDepth = 8;

                    break;
                case ICNS_32x32_8BIT_MASK:
                    iconInfo.isImage = false;
                    iconInfo.isMask = true;
                    
                    iconInfo.iconWidth = 32;
                    iconInfo.iconHeight = 32;
                    
                    iconInfo.iconChannels = 1;
                    iconInfo.iconPixelDepth = 8;
                    iconInfo.iconBitDepth = 8;

                    break;
                case ICNS_16x16_8BIT_MASK:
                    iconInfo.isImage = false;
                    iconInfo.isMask = true;
                    
                    iconInfo.iconWidth = 16;
                    iconInfo.iconHeight = 16;
                    
                    iconInfo.iconChannels = 1;
                    iconInfo.iconPixelDepth = 8;
                    iconInfo.iconBitDepth = 8;

                    break;
                // Indexed 8-bit colour: one byte per pixel, each an index into icns_colormap_8.
                case ICNS_48x48_8BIT_DATA:
                    iconInfo.isImage = true;
                    iconInfo.isMask = false;
                    
                    iconInfo.iconWidth = 48;
                    iconInfo.iconHeight = 48;
                    
                    iconInfo.iconChannels = 1;
                    iconInfo.iconPixelDepth = 8;
                    iconInfo.iconBitDepth = 8;

                    break;
                 case ICNS_32x32_8BIT_DATA:
                    iconInfo.isImage = true;
                    iconInfo.isMask = false;
                    
                    iconInfo.iconWidth = 32;
                    iconInfo.iconHeight = 32;
                    
                    iconInfo.iconChannels = 1;
                    iconInfo.iconPixelDepth = 8;
                    iconInfo.iconBitDepth = 8;

                    break;
                case ICNS_16x16_8BIT_DATA:
                    iconInfo.isImage = true;
                    iconInfo.isMask = false;
                    
                    iconInfo.iconWidth = 16;
                    iconInfo.iconHeight = 16;
                    
                    iconInfo.iconChannels = 1;
                    iconInfo.iconPixelDepth = 8;
                    iconInfo.iconBitDepth = 8;

                    break;
                // The only non-square size: 16 wide by 12 high, so 192 pixels.
                case ICNS_16x12_8BIT_DATA:
                    iconInfo.isImage = true;
                    iconInfo.isMask = false;
                    
                    iconInfo.iconWidth = 16;
                    iconInfo.iconHeight = 12;
                    
                    iconInfo.iconChannels = 1;
                    iconInfo.iconPixelDepth = 8;
                    iconInfo.iconBitDepth = 8;

                    break;
                // Indexed 4-bit colour: two pixels per byte, each nibble an index into
                // icns_colormap_4.
                case ICNS_48x48_4BIT_DATA:
                    iconInfo.isImage = true;
                    iconInfo.isMask = false;
                    
                    iconInfo.iconWidth = 48;
                    iconInfo.iconHeight = 48;
                    
                    iconInfo.iconChannels = 1;
                    iconInfo.iconPixelDepth = 4;
                    iconInfo.iconBitDepth = 4;

                    break;
                 case ICNS_32x32_4BIT_DATA:
                    iconInfo.isImage = true;
                    iconInfo.isMask = false;
                    
                    iconInfo.iconWidth = 32;
                    iconInfo.iconHeight = 32;
                    
                    iconInfo.iconChannels = 1;
                    iconInfo.iconPixelDepth = 4;
                    iconInfo.iconBitDepth = 4;

                    break;
                case ICNS_16x16_4BIT_DATA:
                    iconInfo.isImage = true;
                    iconInfo.isMask = false;
                    
                    iconInfo.iconWidth = 16;
                    iconInfo.iconHeight = 16;
                    
                    iconInfo.iconChannels = 1;
                    iconInfo.iconPixelDepth = 4;
                    iconInfo.iconBitDepth = 4;

                    break;
                case ICNS_16x12_4BIT_DATA:
                    iconInfo.isImage = true;
                    iconInfo.isMask = false;
                    
                    iconInfo.iconWidth = 16;
                    iconInfo.iconHeight = 12;
                    
                    iconInfo.iconChannels = 1;
                    iconInfo.iconPixelDepth = 4;
                    iconInfo.iconBitDepth = 4;

                    break;
                // Marked as both image and mask because the mask constants share these codes, so
                // one element serves as both.
                case ICNS_48x48_1BIT_DATA:
                    iconInfo.isImage = true;
                    iconInfo.isMask = true;
                    
                    iconInfo.iconWidth = 48;
                    iconInfo.iconHeight = 48;
                    
                    iconInfo.iconChannels = 1;
                    iconInfo.iconPixelDepth = 1;
                    iconInfo.iconBitDepth = 1;

                    break;
                 case ICNS_32x32_1BIT_DATA:
                    iconInfo.isImage = true;
                    iconInfo.isMask = true;
                    
                    iconInfo.iconWidth = 32;
                    iconInfo.iconHeight = 32;
                    
                    iconInfo.iconChannels = 1;
                    iconInfo.iconPixelDepth = 1;
                    iconInfo.iconBitDepth = 1;

                    break;
                case ICNS_16x16_1BIT_DATA:
                    iconInfo.isImage = true;
                    iconInfo.isMask = true;
                    
                    iconInfo.iconWidth = 16;
                    iconInfo.iconHeight = 16;
                    
                    iconInfo.iconChannels = 1;
                    iconInfo.iconPixelDepth = 1;
                    iconInfo.iconBitDepth = 1;

                    break;
                case ICNS_16x12_1BIT_DATA:
                    iconInfo.isImage = true;
                    iconInfo.isMask = true;
                    
                    iconInfo.iconWidth = 16;
                    iconInfo.iconHeight = 12;
                    
                    iconInfo.iconChannels = 1;
                    iconInfo.iconPixelDepth = 1;
                    iconInfo.iconBitDepth = 1;

                    break;
                // Unlisted codes, including every variant type, leave iconInfo at its defaults
                // apart from iconType and return false so callers drop the element.
                default:
                    return false;
                    
            }

            // Bits to bytes in unsigned arithmetic: a 16x12 4-bit type gives 16*12*4/8 = 96, and a
            // 128x128 32-bit type gives 65536.
            iconInfo.iconRawDataSize = (iconInfo.iconHeight * iconInfo.iconWidth * iconInfo.iconBitDepth) / ICNS_BYTE_BITS;
            return true;
        }

        #endregion

        #region Image/Mask Info

        /// <summary>
        /// Prepares imgInfo for a pixel type: copies width, height and channels from GetICNSInfo
        /// and allocates a zero-filled data buffer of the exact raw size. Returns false, leaving
        /// imgInfo untouched, for unknown codes and for codes with any zero dimension or depth.
        /// </summary>
        private static Boolean InitImageInfo(UInt32 iconType, ref ICNSImageInfo imgInfo)
        {
            ICNSInfo info;
            if(!GetICNSInfo(iconType, out info))
            {
                return false;
            }
                    
            // Excludes the table-of-contents and version codes, whose sizes are all 0, so no empty
            // buffer is allocated for them.
            if(info.iconWidth == 0 || info.iconHeight == 0 || info.iconChannels == 0 || info.iconPixelDepth == 0)
            {
                return false;
            }
                        
            // n is bits per pixel, b bytes per row and h bytes in total. For 48x48 4-bit: n = 4, b
            // = 48*4/8 = 24, h = 48*24 = 1152; for 16x12 1-bit: n = 1, b = 2, h = 24.
            int n = info.iconPixelDepth * info.iconChannels;
            // Widening to long before multiplying keeps width times bits per pixel from
            // overflowing int; the division then drops any partial byte.
            long b = (((long)info.iconWidth) * n) /ICNS_BYTE_BITS;
            long h = info.iconHeight * b;
                        
            imgInfo.imageWidth = info.iconWidth;
            imgInfo.imageHeight = info.iconHeight;
                        
            imgInfo.imageChannels = info.iconChannels;
            // Dividing n back by the channel count recovers the per-channel depth, so
            // imagePixelDepth equals iconPixelDepth.
            imgInfo.imagePixelDepth = (UInt16)(n/info.iconChannels);
                        
            imgInfo.imageDataSize = (UInt64)h;
            // New arrays are zero-filled, so bytes a decoder leaves unwritten, such as the alpha
            // byte of run-length pixels, read as 0.
            imgInfo.data = new byte[h];
            return true;
        }

        #endregion

        #region Image Operation

        /// <summary>
        /// Sixteen entries so that every 4-bit value from 0 to 15 is a valid index;
        /// CreateImageFromElementWithMask reads it one nibble at a time for the 4-bit types.
        /// </summary>
        private static icns_colormap_rgb_t[] icns_colormap_4 = new icns_colormap_rgb_t[16]
        {
            new icns_colormap_rgb_t() {r=255, g=255, b=255},
            new icns_colormap_rgb_t() {r=252, g=243, b=5  },
            new icns_colormap_rgb_t() {r=255, g=100, b=2  },
            new icns_colormap_rgb_t() {r=221, g=8,   b=6  },
            new icns_colormap_rgb_t() {r=242, g=8,   b=132},
            new icns_colormap_rgb_t() {r=70,  g=0,   b=165},
            new icns_colormap_rgb_t() {r=0,   g=0,   b=212},
            new icns_colormap_rgb_t() {r=2,   g=171, b=234},
            new icns_colormap_rgb_t() {r=31,  g=183, b=20 },
            new icns_colormap_rgb_t() {r=0,   g=100, b=17 },
            new icns_colormap_rgb_t() {r=86,  g=44,  b=5  },
            new icns_colormap_rgb_t() {r=144, g=113, b=58 },
            new icns_colormap_rgb_t() {r=192, g=192, b=192},
            new icns_colormap_rgb_t() {r=128, g=128, b=128},
            new icns_colormap_rgb_t() {r=64,  g=64,  b=64 },
            new icns_colormap_rgb_t() {r=0,   g=0,   b=0  },
        };

        
        /// <summary>
        /// 256 entries so that every byte value is a valid index; used only for the 8-bit colour
        /// types.
        /// </summary>
        private static icns_colormap_rgb_t[] icns_colormap_8 = new icns_colormap_rgb_t[256]
        {
            new icns_colormap_rgb_t() {r=255, g=255, b=255},
            new icns_colormap_rgb_t() {r=255, g=255, b=204},
            new icns_colormap_rgb_t() {r=255, g=255, b=153},
            new icns_colormap_rgb_t() {r=255, g=255, b=102},
            new icns_colormap_rgb_t() {r=255, g=255, b=51 },
            new icns_colormap_rgb_t() {r=255, g=255, b=0  },
            new icns_colormap_rgb_t() {r=255, g=204, b=255},
            new icns_colormap_rgb_t() {r=255, g=204, b=204},
            new icns_colormap_rgb_t() {r=255, g=204, b=153},
            new icns_colormap_rgb_t() {r=255, g=204, b=102},
            new icns_colormap_rgb_t() {r=255, g=204, b=51 },
            new icns_colormap_rgb_t() {r=255, g=204, b=0  },
            new icns_colormap_rgb_t() {r=255, g=153, b=255},
            new icns_colormap_rgb_t() {r=255, g=153, b=204},
            new icns_colormap_rgb_t() {r=255, g=153, b=153},
            new icns_colormap_rgb_t() {r=255, g=153, b=102},
            new icns_colormap_rgb_t() {r=255, g=153, b=51 },
            new icns_colormap_rgb_t() {r=255, g=153, b=0  },
            new icns_colormap_rgb_t() {r=255, g=102, b=255},
            new icns_colormap_rgb_t() {r=255, g=102, b=204},
            new icns_colormap_rgb_t() {r=255, g=102, b=153},
            new icns_colormap_rgb_t() {r=255, g=102, b=102},
            new icns_colormap_rgb_t() {r=255, g=102, b=51 },
            new icns_colormap_rgb_t() {r=255, g=102, b=0  },
            new icns_colormap_rgb_t() {r=255, g=51,  b=255},
            new icns_colormap_rgb_t() {r=255, g=51,  b=204},
            new icns_colormap_rgb_t() {r=255, g=51,  b=153},
            new icns_colormap_rgb_t() {r=255, g=51,  b=102},
            new icns_colormap_rgb_t() {r=255, g=51,  b=51 },
            new icns_colormap_rgb_t() {r=255, g=51,  b=0  },
            new icns_colormap_rgb_t() {r=255, g=0,   b=255},
            new icns_colormap_rgb_t() {r=255, g=0,   b=204},
            new icns_colormap_rgb_t() {r=255, g=0,   b=153},
            new icns_colormap_rgb_t() {r=255, g=0,   b=102},
            new icns_colormap_rgb_t() {r=255, g=0,   b=51 },
            new icns_colormap_rgb_t() {r=255, g=0,   b=0  },
            new icns_colormap_rgb_t() {r=204, g=255, b=255},
            new icns_colormap_rgb_t() {r=204, g=255, b=204},
            new icns_colormap_rgb_t() {r=204, g=255, b=153},
            new icns_colormap_rgb_t() {r=204, g=255, b=102},
            new icns_colormap_rgb_t() {r=204, g=255, b=51 },
            new icns_colormap_rgb_t() {r=204, g=255, b=0  },
            new icns_colormap_rgb_t() {r=204, g=204, b=255},
            new icns_colormap_rgb_t() {r=204, g=204, b=204},
            new icns_colormap_rgb_t() {r=204, g=204, b=153},
            new icns_colormap_rgb_t() {r=204, g=204, b=102},
            new icns_colormap_rgb_t() {r=204, g=204, b=51 },
            new icns_colormap_rgb_t() {r=204, g=204, b=0  },
            new icns_colormap_rgb_t() {r=204, g=153, b=255},
            new icns_colormap_rgb_t() {r=204, g=153, b=204},
            new icns_colormap_rgb_t() {r=204, g=153, b=153},
            new icns_colormap_rgb_t() {r=204, g=153, b=102},
            new icns_colormap_rgb_t() {r=204, g=153, b=51 },
            new icns_colormap_rgb_t() {r=204, g=153, b=0  },
            new icns_colormap_rgb_t() {r=204, g=102, b=255},
            new icns_colormap_rgb_t() {r=204, g=102, b=204},
            new icns_colormap_rgb_t() {r=204, g=102, b=153},
            new icns_colormap_rgb_t() {r=204, g=102, b=102},
            new icns_colormap_rgb_t() {r=204, g=102, b=51 },
            new icns_colormap_rgb_t() {r=204, g=102, b=0  },
            new icns_colormap_rgb_t() {r=204, g=51,  b=255},
            new icns_colormap_rgb_t() {r=204, g=51,  b=204},
            new icns_colormap_rgb_t() {r=204, g=51,  b=153},
            new icns_colormap_rgb_t() {r=204, g=51,  b=102},
            new icns_colormap_rgb_t() {r=204, g=51,  b=51 },
            new icns_colormap_rgb_t() {r=204, g=51,  b=0  },
            new icns_colormap_rgb_t() {r=204, g=0,   b=255},
            new icns_colormap_rgb_t() {r=204, g=0,   b=204},
            new icns_colormap_rgb_t() {r=204, g=0,   b=153},
            new icns_colormap_rgb_t() {r=204, g=0,   b=102},
            new icns_colormap_rgb_t() {r=204, g=0,   b=51 },
            new icns_colormap_rgb_t() {r=204, g=0,   b=0  },
            new icns_colormap_rgb_t() {r=153, g=255, b=255},
            new icns_colormap_rgb_t() {r=153, g=255, b=204},
            new icns_colormap_rgb_t() {r=153, g=255, b=153},
            new icns_colormap_rgb_t() {r=153, g=255, b=102},
            new icns_colormap_rgb_t() {r=153, g=255, b=51 },
            new icns_colormap_rgb_t() {r=153, g=255, b=0  },
            new icns_colormap_rgb_t() {r=153, g=204, b=255},
            new icns_colormap_rgb_t() {r=153, g=204, b=204},
            new icns_colormap_rgb_t() {r=153, g=204, b=153},
            new icns_colormap_rgb_t() {r=153, g=204, b=102},
            new icns_colormap_rgb_t() {r=153, g=204, b=51 },
            new icns_colormap_rgb_t() {r=153, g=204, b=0  },
            new icns_colormap_rgb_t() {r=153, g=153, b=255},
            new icns_colormap_rgb_t() {r=153, g=153, b=204},
            new icns_colormap_rgb_t() {r=153, g=153, b=153},
            new icns_colormap_rgb_t() {r=153, g=153, b=102},
            new icns_colormap_rgb_t() {r=153, g=153, b=51 },
            new icns_colormap_rgb_t() {r=153, g=153, b=0  },
            new icns_colormap_rgb_t() {r=153, g=102, b=255},
            new icns_colormap_rgb_t() {r=153, g=102, b=204},
            new icns_colormap_rgb_t() {r=153, g=102, b=153},
            new icns_colormap_rgb_t() {r=153, g=102, b=102},
            new icns_colormap_rgb_t() {r=153, g=102, b=51 },
            new icns_colormap_rgb_t() {r=153, g=102, b=0  },
            new icns_colormap_rgb_t() {r=153, g=51,  b=255},
            new icns_colormap_rgb_t() {r=153, g=51,  b=204},
            new icns_colormap_rgb_t() {r=153, g=51,  b=153},
            new icns_colormap_rgb_t() {r=153, g=51,  b=102},
            new icns_colormap_rgb_t() {r=153, g=51,  b=51 },
            new icns_colormap_rgb_t() {r=153, g=51,  b=0  },
            new icns_colormap_rgb_t() {r=153, g=0,   b=255},
            new icns_colormap_rgb_t() {r=153, g=0,   b=204},
            new icns_colormap_rgb_t() {r=153, g=0,   b=153},
            new icns_colormap_rgb_t() {r=153, g=0,   b=102},
            new icns_colormap_rgb_t() {r=153, g=0,   b=51 },
            new icns_colormap_rgb_t() {r=153, g=0,   b=0  },
            new icns_colormap_rgb_t() {r=102, g=255, b=255},
            new icns_colormap_rgb_t() {r=102, g=255, b=204},
            new icns_colormap_rgb_t() {r=102, g=255, b=153},
            new icns_colormap_rgb_t() {r=102, g=255, b=102},
            new icns_colormap_rgb_t() {r=102, g=255, b=51 },
            new icns_colormap_rgb_t() {r=102, g=255, b=0  },
            new icns_colormap_rgb_t() {r=102, g=204, b=255},
            new icns_colormap_rgb_t() {r=102, g=204, b=204},
            new icns_colormap_rgb_t() {r=102, g=204, b=153},
            new icns_colormap_rgb_t() {r=102, g=204, b=102},
            new icns_colormap_rgb_t() {r=102, g=204, b=51 },
            new icns_colormap_rgb_t() {r=102, g=204, b=0  },
            new icns_colormap_rgb_t() {r=102, g=153, b=255},
            new icns_colormap_rgb_t() {r=102, g=153, b=204},
            new icns_colormap_rgb_t() {r=102, g=153, b=153},
            new icns_colormap_rgb_t() {r=102, g=153, b=102},
            new icns_colormap_rgb_t() {r=102, g=153, b=51 },
            new icns_colormap_rgb_t() {r=102, g=153, b=0  },
            new icns_colormap_rgb_t() {r=102, g=102, b=255},
            new icns_colormap_rgb_t() {r=102, g=102, b=204},
            new icns_colormap_rgb_t() {r=102, g=102, b=153},
            new icns_colormap_rgb_t() {r=102, g=102, b=102},
            new icns_colormap_rgb_t() {r=102, g=102, b=51 },
            new icns_colormap_rgb_t() {r=102, g=102, b=0  },
            new icns_colormap_rgb_t() {r=102, g=51,  b=255},
            new icns_colormap_rgb_t() {r=102, g=51,  b=204},
            new icns_colormap_rgb_t() {r=102, g=51,  b=153},
            new icns_colormap_rgb_t() {r=102, g=51,  b=102},
            new icns_colormap_rgb_t() {r=102, g=51,  b=51 },
            new icns_colormap_rgb_t() {r=102, g=51,  b=0  },
            new icns_colormap_rgb_t() {r=102, g=0,   b=255},
            new icns_colormap_rgb_t() {r=102, g=0,   b=204},
            new icns_colormap_rgb_t() {r=102, g=0,   b=153},
            new icns_colormap_rgb_t() {r=102, g=0,   b=102},
            new icns_colormap_rgb_t() {r=102, g=0,   b=51 },
            new icns_colormap_rgb_t() {r=102, g=0,   b=0  },
            new icns_colormap_rgb_t() {r=51,  g=255, b=255},
            new icns_colormap_rgb_t() {r=51,  g=255, b=204},
            new icns_colormap_rgb_t() {r=51,  g=255, b=153},
            new icns_colormap_rgb_t() {r=51,  g=255, b=102},
            new icns_colormap_rgb_t() {r=51,  g=255, b=51 },
            new icns_colormap_rgb_t() {r=51,  g=255, b=0  },
            new icns_colormap_rgb_t() {r=51,  g=204, b=255},
            new icns_colormap_rgb_t() {r=51,  g=204, b=204},
            new icns_colormap_rgb_t() {r=51,  g=204, b=153},
            new icns_colormap_rgb_t() {r=51,  g=204, b=102},
            new icns_colormap_rgb_t() {r=51,  g=204, b=51 },
            new icns_colormap_rgb_t() {r=51,  g=204, b=0  },
            new icns_colormap_rgb_t() {r=51,  g=153, b=255},
            new icns_colormap_rgb_t() {r=51,  g=153, b=204},
            new icns_colormap_rgb_t() {r=51,  g=153, b=153},
            new icns_colormap_rgb_t() {r=51,  g=153, b=102},
            new icns_colormap_rgb_t() {r=51,  g=153, b=51 },
            new icns_colormap_rgb_t() {r=51,  g=153, b=0  },
            new icns_colormap_rgb_t() {r=51,  g=102, b=255},
            new icns_colormap_rgb_t() {r=51,  g=102, b=204},
            new icns_colormap_rgb_t() {r=51,  g=102, b=153},
            new icns_colormap_rgb_t() {r=51,  g=102, b=102},
            new icns_colormap_rgb_t() {r=51,  g=102, b=51 },
            new icns_colormap_rgb_t() {r=51,  g=102, b=0  },
            new icns_colormap_rgb_t() {r=51,  g=51,  b=255},
            new icns_colormap_rgb_t() {r=51,  g=51,  b=204},
            new icns_colormap_rgb_t() {r=51,  g=51,  b=153},
            new icns_colormap_rgb_t() {r=51,  g=51,  b=102},
            new icns_colormap_rgb_t() {r=51,  g=51,  b=51 },
            new icns_colormap_rgb_t() {r=51,  g=51,  b=0  },
            new icns_colormap_rgb_t() {r=51,  g=0,   b=255},
            new icns_colormap_rgb_t() {r=51,  g=0,   b=204},
            new icns_colormap_rgb_t() {r=51,  g=0,   b=153},
            new icns_colormap_rgb_t() {r=51,  g=0,   b=102},
            new icns_colormap_rgb_t() {r=51,  g=0,   b=51 },
            new icns_colormap_rgb_t() {r=51,  g=0,   b=0  },
            new icns_colormap_rgb_t() {r=0,   g=255, b=255},
            new icns_colormap_rgb_t() {r=0,   g=255, b=204},
            new icns_colormap_rgb_t() {r=0,   g=255, b=153},
            new icns_colormap_rgb_t() {r=0,   g=255, b=102},
            new icns_colormap_rgb_t() {r=0,   g=255, b=51 },
            new icns_colormap_rgb_t() {r=0,   g=255, b=0  },
            new icns_colormap_rgb_t() {r=0,   g=204, b=255},
            new icns_colormap_rgb_t() {r=0,   g=204, b=204},
            new icns_colormap_rgb_t() {r=0,   g=204, b=153},
            new icns_colormap_rgb_t() {r=0,   g=204, b=102},
            new icns_colormap_rgb_t() {r=0,   g=204, b=51 },
            new icns_colormap_rgb_t() {r=0,   g=204, b=0  },
            new icns_colormap_rgb_t() {r=0,   g=153, b=255},
            new icns_colormap_rgb_t() {r=0,   g=153, b=204},
            new icns_colormap_rgb_t() {r=0,   g=153, b=153},
            new icns_colormap_rgb_t() {r=0,   g=153, b=102},
            new icns_colormap_rgb_t() {r=0,   g=153, b=51 },
            new icns_colormap_rgb_t() {r=0,   g=153, b=0  },
            new icns_colormap_rgb_t() {r=0,   g=102, b=255},
            new icns_colormap_rgb_t() {r=0,   g=102, b=204},
            new icns_colormap_rgb_t() {r=0,   g=102, b=153},
            new icns_colormap_rgb_t() {r=0,   g=102, b=102},
            new icns_colormap_rgb_t() {r=0,   g=102, b=51 },
            new icns_colormap_rgb_t() {r=0,   g=102, b=0  },
            new icns_colormap_rgb_t() {r=0,   g=51,  b=255},
            new icns_colormap_rgb_t() {r=0,   g=51,  b=204},
            new icns_colormap_rgb_t() {r=0,   g=51,  b=153},
            new icns_colormap_rgb_t() {r=0,   g=51,  b=102},
            new icns_colormap_rgb_t() {r=0,   g=51,  b=51 },
            new icns_colormap_rgb_t() {r=0,   g=51,  b=0  },
            new icns_colormap_rgb_t() {r=0,   g=0,   b=255},
            new icns_colormap_rgb_t() {r=0,   g=0,   b=204},
            new icns_colormap_rgb_t() {r=0,   g=0,   b=153},
            new icns_colormap_rgb_t() {r=0,   g=0,   b=102},
            new icns_colormap_rgb_t() {r=0,   g=0,   b=51 },
            new icns_colormap_rgb_t() {r=238, g=0,   b=0  },
            new icns_colormap_rgb_t() {r=221, g=0,   b=0  },
            new icns_colormap_rgb_t() {r=187, g=0,   b=0  },
            new icns_colormap_rgb_t() {r=170, g=0,   b=0  },
            new icns_colormap_rgb_t() {r=136, g=0,   b=0  },
            new icns_colormap_rgb_t() {r=119, g=0,   b=0  },
            new icns_colormap_rgb_t() {r=85,  g=0,   b=0  },
            new icns_colormap_rgb_t() {r=68,  g=0,   b=0  },
            new icns_colormap_rgb_t() {r=34,  g=0,   b=0  },
            new icns_colormap_rgb_t() {r=17,  g=0,   b=0  },
            new icns_colormap_rgb_t() {r=0,   g=238, b=0  },
            new icns_colormap_rgb_t() {r=0,   g=221, b=0  },
            new icns_colormap_rgb_t() {r=0,   g=187, b=0  },
            new icns_colormap_rgb_t() {r=0,   g=170, b=0  },
            new icns_colormap_rgb_t() {r=0,   g=136, b=0  },
            new icns_colormap_rgb_t() {r=0,   g=119, b=0  },
            new icns_colormap_rgb_t() {r=0,   g=85,  b=0  },
            new icns_colormap_rgb_t() {r=0,   g=68,  b=0  },
            new icns_colormap_rgb_t() {r=0,   g=34,  b=0  },
            new icns_colormap_rgb_t() {r=0,   g=17,  b=0  },
            new icns_colormap_rgb_t() {r=0,   g=0,   b=238},
            new icns_colormap_rgb_t() {r=0,   g=0,   b=221},
            new icns_colormap_rgb_t() {r=0,   g=0,   b=187},
            new icns_colormap_rgb_t() {r=0,   g=0,   b=170},
            new icns_colormap_rgb_t() {r=0,   g=0,   b=136},
            new icns_colormap_rgb_t() {r=0,   g=0,   b=119},
            new icns_colormap_rgb_t() {r=0,   g=0,   b=85 },
            new icns_colormap_rgb_t() {r=0,   g=0,   b=68 },
            new icns_colormap_rgb_t() {r=0,   g=0,   b=34 },
            new icns_colormap_rgb_t() {r=0,   g=0,   b=17 },
            new icns_colormap_rgb_t() {r=238, g=238, b=238},
            new icns_colormap_rgb_t() {r=221, g=221, b=221},
            new icns_colormap_rgb_t() {r=187, g=187, b=187},
            new icns_colormap_rgb_t() {r=170, g=170, b=170},
            new icns_colormap_rgb_t() {r=136, g=136, b=136},
            new icns_colormap_rgb_t() {r=119, g=119, b=119},
            new icns_colormap_rgb_t() {r=85,  g=85,  b=85 },
            new icns_colormap_rgb_t() {r=68,  g=68,  b=68 },
            new icns_colormap_rgb_t() {r=34,  g=34,  b=34 },
            new icns_colormap_rgb_t() {r=17,  g=17,  b=17 },
            new icns_colormap_rgb_t() {r=0,   g=0,   b=0  },
        };        

        #endregion

        #region Image From Element

        /// <summary>
        /// Gives the type code of the mask element that supplies alpha for an image type: 32-bit
        /// types pair with the 8-bit mask of their size, and 1-, 4- and 8-bit types with the 1-bit
        /// mask of theirs. Returns 0 where no pairing is listed.
        /// </summary>
        private static uint GetImageMaskTypeFromElement(uint iconType)
        {
            switch (iconType)
            {
                case ICNS_TABLE_OF_CONTENTS:
                    return 0;
                case ICNS_ICON_VERSION:
                    return 0;
                
                case ICNS_1024x1024_32BIT_ARGB_DATA:
                    return 0;
                case ICNS_512x512_32BIT_ARGB_DATA:
                    return 0;
                case ICNS_256x256_32BIT_ARGB_DATA:
                    return 0;
                case ICNS_128X128_32BIT_DATA:
                    // 128x128 pairs with its own 8-bit mask, like the other 32-bit sizes.
                    return ICNS_128X128_8BIT_MASK;

                // Returns a code equal to the input itself, so the image element is also searched
                // for as its own mask.
                case ICNS_48x48_1BIT_DATA:
                    return ICNS_48x48_1BIT_MASK;
                // 4-bit and 8-bit images take their transparency from the 1-bit element of the
                // same size.
                case ICNS_48x48_4BIT_DATA:
                    return ICNS_48x48_1BIT_MASK;
                case ICNS_48x48_8BIT_DATA:
                    return ICNS_48x48_1BIT_MASK;
                case ICNS_48x48_32BIT_DATA:
                    return ICNS_48x48_8BIT_MASK;

                case ICNS_32x32_1BIT_DATA:
                    return ICNS_32x32_1BIT_MASK;
                case ICNS_32x32_4BIT_DATA:
                    return ICNS_32x32_1BIT_MASK;
                case ICNS_32x32_8BIT_DATA:
                    return ICNS_32x32_1BIT_MASK;
                case ICNS_32x32_32BIT_DATA:
                    return ICNS_32x32_8BIT_MASK;

                case ICNS_16x16_1BIT_DATA:
                    return ICNS_16x16_1BIT_MASK;
                case ICNS_16x16_4BIT_DATA:
                    return ICNS_16x16_1BIT_MASK;
                case ICNS_16x16_8BIT_DATA:
                    return ICNS_16x16_1BIT_MASK;
                case ICNS_16x16_32BIT_DATA:
                    return ICNS_16x16_8BIT_MASK;

                case ICNS_16x12_1BIT_DATA:
                    return ICNS_16x12_1BIT_MASK;
                case ICNS_16x12_4BIT_DATA:
                    return ICNS_16x12_1BIT_MASK;
                case ICNS_16x12_8BIT_DATA:
                    return ICNS_16x12_1BIT_MASK;

                // Unlisted codes also return 0.
                default:
                    return 0;
            }
        }

        private static Boolean GetMaskInfoFromElement(ICNSElement element, out ICNSImageInfo imgInfo)
        {
            imgInfo = new ICNSImageInfo();
            return false;
        }

        /// <summary>
        /// Fills maskInfo for maskType from element's bytes and returns true when the type's depth
        /// matches: 8 bits for the 8-bit masks and 1 bit for the 1-bit ones. Any other mask type,
        /// or a failed InitImageInfo, returns false.
        /// </summary>
        private static Boolean GetMaskFromElement(ICNSElement element, uint maskType, ref ICNSImageInfo maskInfo)
        {
            switch(maskType)
            {
                case ICNS_128X128_8BIT_MASK:
                case ICNS_48x48_8BIT_MASK:
                case ICNS_32x32_8BIT_MASK:
                case ICNS_16x16_8BIT_MASK:
                    
                    // InitImageInfo allocates the buffer; the depth check confirms one byte per
                    // pixel before the bytes are copied straight across.
                    if(InitImageInfo(maskType, ref maskInfo))
                    {
                        if((maskInfo.imagePixelDepth * maskInfo.imageChannels) == 8)
                        {
                            // Copies at most the buffer's length; a short element leaves the
                            // remaining alpha bytes at 0, fully transparent.
                            Array.Copy(element.data, maskInfo.data, Math.Min(element.data.Length, maskInfo.data.Length));
                            return true;
                        }
                    }

                    break;

                case ICNS_32x32_1BIT_MASK:
                case ICNS_48x48_1BIT_MASK:
                case ICNS_16x12_1BIT_MASK:
                case ICNS_16x16_1BIT_MASK:
                    // For the 1-bit masks maskType equals the 1-bit data code of that size, so
                    // InitImageInfo sizes the buffer at one bit per pixel.
                    if(InitImageInfo(maskType, ref maskInfo))
                    {
                        if((maskInfo.imagePixelDepth * maskInfo.imageChannels) == 1)
                        {
                            UInt64 expectedSize = maskInfo.imageDataSize;
                            // An element exactly twice the bit-plane size holds image bits
                            // followed by mask bits. For 32x32, expectedSize is 128, so a 256-byte
                            // element yields its bytes 128 to 255 as the mask.
                            if(element.elementSize == expectedSize * 2)
                            {
                                // Bounds the copy by what was actually read, so a truncated
                                // element copies fewer bytes instead of throwing.
                                int available = Math.Max(0, element.data.Length - (int)expectedSize);
                                Array.Copy(element.data, (int)expectedSize, maskInfo.data, 0, Math.Min(available, (int)expectedSize));
                            }
                            else
                            {
                                // Any other size is taken as a single bit plane and copied from
                                // its start.
                                Array.Copy(element.data, maskInfo.data, Math.Min(element.data.Length, maskInfo.data.Length));
                            }
                            // Returns true even when fewer bytes than expected were copied;
                            // missing bits stay 0 and later read as transparent.
                            return true;
                        }
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Decodes element into imgInfo according to its type and returns whether it succeeded.
        /// 32-bit types of 128x128 and below become four bytes per pixel in red, green, blue, alpha
        /// order, while indexed and 1-bit types keep their packed bytes for
        /// CreateImageFromElementWithMask to expand. Exceptions from short or malformed data end in
        /// false.
        /// </summary>
        private static Boolean GetImageFromElement(ICNSElement element, ref ICNSImageInfo imgInfo)
        {
            switch (element.elementType)
            {
                // Version elements carry no pixels.
                case ICNS_ICON_VERSION:
                    return false;
                case ICNS_1024x1024_32BIT_ARGB_DATA:
                case ICNS_256x256_32BIT_ARGB_DATA:
                case ICNS_512x512_32BIT_ARGB_DATA:
                    {
                        // Shares element.data instead of decoding it; width, height and sizes keep
                        // whatever imgInfo held on entry.
                        imgInfo.data = element.data;
                        return true;
                    }
                case ICNS_48x48_32BIT_DATA:
                case ICNS_32x32_32BIT_DATA:
                case ICNS_16x16_32BIT_DATA:
                case ICNS_128X128_32BIT_DATA:
                    {
                        try
                        {
                            // Sizes the buffer at width*height*4 bytes before either branch writes
                            // into it.
                            if(!InitImageInfo(element.elementType, ref imgInfo))
                            {
                                return false;
                            }

                            // A payload smaller than the unpacked size is treated as run-length
                            // data. For 32x32, imageDataSize is 4096, so a 2900-byte element is
                            // decoded below and a 4096-byte one is copied raw.
                            if(element.elementSize < imgInfo.imageDataSize)
                            {
                                //rle compressed
                                uint size = imgInfo.imageWidth * imgInfo.imageHeight;
                                int eleDataCounter = 0;

                                // A leading run of four zero bytes is skipped before decoding. An
                                // element with fewer than four bytes throws here and the catch
                                // returns false.
                                if(element.data[0] == 0
                                    && element.data[1] == 0
                                    && element.data[2] == 0
                                    && element.data[3] == 0)
                                {
                                    eleDataCounter = 4;
                                }

                                // Channels are stored one after another, each covering every
                                // pixel: red for all pixels, then green, then blue. Each lands at
                                // offset 0, 1 or 2 of the pixel's four bytes, leaving offset 3 at
                                // zero for the mask.
                                for(int channel = 0; channel < 3; channel++)
                                {
                                    int imgByteCounter = 0;
                                    // Each channel stops when all its pixels are filled or the
                                    // declared payload is used up, and the next channel continues
                                    // from the same read position.
                                    while(imgByteCounter < size
                                        && eleDataCounter < element.elementSize)
                                    {
                                        // A control byte below 128 starts a literal run of
                                        // control+1 bytes, copied one per pixel; 0x02 copies the
                                        // next 3 bytes.
                                        if((element.data[eleDataCounter] & 128) == 0)
                                        {
                                            int count = (0x000000FF & element.data[eleDataCounter++]) + 1;
                                            for(int i = 0; i < count && imgByteCounter < size && eleDataCounter < element.elementSize; imgByteCounter++, i++)
                                            {
                                                imgInfo.data[((imgByteCounter * 4) + channel)] = element.data[eleDataCounter++];
                                            }
                                        }
                                        else
                                        {
                                            // A control byte of 128 or more repeats the following
                                            // byte control-125 times: 0x80 gives 3 copies and 0xFF
                                            // gives 130.
                                            int count = (0x000000FF & element.data[eleDataCounter++]) - 125;
                                            // When the control byte is the last byte of data,
                                            // reading this value throws and the catch returns
                                            // false.
                                            byte value = element.data[eleDataCounter++];
                                            for(int i = 0; i < count && imgByteCounter < size; imgByteCounter++, i++)
                                            {
                                                imgInfo.data[((imgByteCounter * 4) + channel)] = value;
                                            }
                                        }
                                    }

                                }

                                // Records the unpacked size at 4 bytes per pixel, the same figure
                                // InitImageInfo already set.
                                imgInfo.imageDataSize = size*4;
                            }
                            else
                            {
                                //raw data
                                uint size = imgInfo.imageWidth * imgInfo.imageHeight;
                                // Moves alpha behind the colours of each pixel, giving the red,
                                // green, blue, alpha layout used below. Source bytes 10, 20, 30, 40
                                // are stored as 20, 30, 40, 10. If element.data is shorter than
                                // the image, the catch turns the exception into false.
                                for(int i = 0; i < size; i++)
                                {
                                    int index = i*4;
                                    for(int c = 0; c < 4 /*ICNS_ARGB_CHANNEL_COUNT*/; c++)
                                    {
                                        imgInfo.data[index+c] = element.data[index+((c+1)%4)];
                                    }
                                }
                            }
                            
                            // For run-length data the alpha byte is still 0 here until
                            // CreateImageFromElementWithMask writes the mask into it.
                            return true;

                        }
                        catch
                        {
                            // Any exception leaves the switch and reaches the final return false.
                            break;
                        }
                    }
                // These stacked labels and the 4-bit and 1-bit ones below all share the single try
                // block that follows them.
                case ICNS_48x48_8BIT_DATA:
                case ICNS_32x32_8BIT_DATA:
                case ICNS_16x16_8BIT_DATA:
                case ICNS_16x12_8BIT_DATA:
                    
                        
                case ICNS_48x48_4BIT_DATA:
                case ICNS_32x32_4BIT_DATA:
                case ICNS_16x16_4BIT_DATA:
                case ICNS_16x12_4BIT_DATA:
                    
                        
                case ICNS_48x48_1BIT_DATA:
                case ICNS_32x32_1BIT_DATA:
                case ICNS_16x16_1BIT_DATA:
                case ICNS_16x12_1BIT_DATA:
                    
                        try
                        {
                            // InitImageInfo sizes the buffer as packed bits: 48x48 8-bit is 2304
                            // bytes, 32x32 4-bit is 512 and 16x16 1-bit is 32.
                            if(!InitImageInfo(element.elementType, ref imgInfo))
                            {
                                return false;
                            }
                        
                            // Copies the packed pixels unchanged and at most the buffer length, so
                            // an image-plus-mask 1-bit element contributes only its first half
                            // here and a short one leaves trailing zeros.
                            Array.Copy(element.data, imgInfo.data, Math.Min(element.data.Length, imgInfo.data.Length));
                        
                            return true;
                        }
                        catch
                        {
                            break;
                        }                    
            }
            // Reached for unlisted types and after a caught exception.
            return false;
        }
        #endregion

        #region Main Load

        /// <summary>
        /// Reads an element payload from the current position, never more than the stream has left.
        /// Sizes above int.MaxValue, which ReadBytes cannot take, throw InvalidDataException, which
        /// CreateImageFromICNS logs before returning null.
        /// </summary>
        private static byte[] ReadElementData(BinaryReader br, UInt32 elementSize)
        {
            if (elementSize > int.MaxValue)
            {
                throw new InvalidDataException("Invalid ICNS element size.");
            }
            // Clamping means a truncated file yields a shorter array: 100 bytes declared with 40
            // left returns 40 bytes and leaves the stream at its end.
            long remaining = Math.Max(0L, br.BaseStream.Length - br.BaseStream.Position);
            return br.ReadBytes((int)Math.Min((long)elementSize, remaining));
        }

        /// <summary>
        /// Combines four bytes big-endian, most significant first: {0x00, 0x00, 0x01, 0x02} gives
        /// 258. An array shorter than four, as ReadBytes returns at the end of the stream, throws
        /// IndexOutOfRangeException.
        /// </summary>
        private static UInt32 ReadUnaligned(byte[] bytes)
        {
            return ((UInt32)bytes[0] << 24) | ((UInt32)bytes[1] << 16) | ((UInt32)bytes[2] << 8) | (UInt32)bytes[3];
        }

        /// <summary>
        /// Turns a buffer of four bytes per pixel in red, green, blue, alpha order into a new
        /// Bitmap of imgInfo's size. Returns null on any exception, such as a zero size or a buffer
        /// shorter than width*height*4 bytes.
        /// </summary>
        private static Bitmap GetImageFromByteArray(ICNSImageInfo imgInfo)
        {
            try
            {
                // The intermediate bitmap is disposed by this using block; only the redrawn copy
                // leaves the method.
                using(Bitmap image = new Bitmap((int)imgInfo.imageWidth, (int)imgInfo.imageHeight, PixelFormat.Format32bppArgb))
                {
                    //put pixels in image backwards
                    BitmapData imgData = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadWrite, image.PixelFormat);
                    IntPtr imgDataPtr = imgData.Scan0;
                    // At 32 bits per pixel each row is width*4 bytes, so one copy from Scan0 fills
                    // the whole bitmap. Format32bppArgb keeps each pixel in memory as blue, green,
                    // red, alpha, so the red byte lands in the blue slot.
                    Marshal.Copy(imgInfo.data, 0, imgDataPtr, (int)(imgInfo.imageWidth * imgInfo.imageHeight)*4);
                    image.UnlockBits(imgData);

                    //switch bgra to argb
                    ImageAttributes attributes = new ImageAttributes();
                    // The matrix swaps the first and third colour channels and keeps green and
                    // alpha: source red is drawn as blue and source blue as red, undoing the swap
                    // caused by the copy above.
                    attributes.SetColorMatrix(new ColorMatrix(new float[][]
                    {
                        new float[] { 0, 0, 1, 0, 0 },
                        new float[] { 0, 1, 0, 0, 0 },
                        new float[] { 1, 0, 0, 0, 0 },
                        new float[] { 0, 0, 0, 1, 0 },
                        new float[] { 0, 0, 0, 0, 1 },
                    }));

                    // The target uses Bitmap's default pixel format; the caller owns and must
                    // dispose it.
                    var final = new Bitmap(image.Width, image.Height);
                    var pageUnit = GraphicsUnit.Pixel; // default graphicsunit for an image is pixel

                    // draw my source image into the new bitmap
                    // also this time im giving the drawimage command a image attribute object which contains my colormatrix.
                    using (var graph = Graphics.FromImage(final))
                    {
                        // Drawing through attributes applies the colour matrix to every pixel
                        // while copying at the same size, pixel for pixel.
                        graph.DrawImage(image,
                            // destination rectangle (rounded up)
                            Rectangle.Round(image.GetBounds(ref pageUnit)),
                            // x, y, width, height
                            0, 0, image.Width, image.Height,
                            // define the unit of measurement
                            GraphicsUnit.Pixel,
                            // pass in my image attributes
                            attributes);
                    }
                    attributes.Dispose();
                    return final;
                }
            }
            catch
            {
                // Any failure in allocation, locking, copying or drawing becomes null.
                return null;
            }
        }

        /// <summary>
        /// Builds a 32-bit bitmap from one element by pairing it with the mask found in elements.
        /// Returns null when element is an 8-bit mask, fails to decode, has no element of its
        /// paired mask type, or has a depth its conversion step does not expect.
        /// </summary>
        private static Bitmap CreateImageFromElementWithMask(ICNSElement element, IEnumerable<ICNSElement> elements)
        {
            //only consider main images
            if(element.elementType == ICNS_128X128_8BIT_MASK
                || element.elementType == ICNS_48x48_8BIT_MASK
                || element.elementType == ICNS_32x32_8BIT_MASK
                || element.elementType == ICNS_16x16_8BIT_MASK)
            {
                // 8-bit mask elements hold only alpha, so they are skipped here rather than
                // decoded as pictures.
                return null;
            }

            ICNSImageInfo imgInfo = new ICNSImageInfo();
            if (!GetImageFromElement(element, ref imgInfo))
            {
                return null;
            }

            // For a 1-bit image the mask code equals the image's own code, so the search below can
            // match element itself.
            uint maskType = GetImageMaskTypeFromElement(element.elementType);
            ICNSImageInfo maskInfo = new ICNSImageInfo();
            Boolean maskFound = false;

            // Only the first element of the mask type is tried; if its mask fails to load, the
            // search stops without trying another.
            foreach(ICNSElement e in elements)
            {
                if(e.elementType == maskType)
                {
                    maskFound = GetMaskFromElement(e, maskType, ref maskInfo);
                    break;
                }
            }

            if(!maskFound)
            {
                // Without a mask there is no bitmap, and the caller moves on to the next element.
                return null;
            }

            //we have the image and the mask - combine them to get our 32bit argb image
            //first, we need to get the image into a format that we can work with (32bpp?)
            if((imgInfo.imagePixelDepth * imgInfo.imageChannels) < 32)
            {
                // pd is bits per pixel of the packed data: 8, 4 or 1 for the indexed and 1-bit
                // types, while decoded 32-bit images skip this block.
                int pd = imgInfo.imagePixelDepth * imgInfo.imageChannels;
                uint size = imgInfo.imageWidth * imgInfo.imageHeight;
                uint tSize = imgInfo.imageWidth * 32 * imgInfo.imageHeight;
                // The packed bytes are kept in temp before data is replaced by a zeroed buffer of
                // four bytes per pixel.
                byte[] temp = new byte[imgInfo.data.Length];
                imgInfo.data.CopyTo(temp, 0);
                imgInfo.data = new byte[size * 4];
                
                if(element.elementType == ICNS_48x48_8BIT_DATA
                    || element.elementType == ICNS_32x32_8BIT_DATA
                    || element.elementType == ICNS_16x16_8BIT_DATA
                    || element.elementType == ICNS_16x12_8BIT_DATA)
                {
                    // Stops if the decoded depth differs from the one byte per pixel this loop
                    // reads.
                    if(pd != 8)
                    {
                        return null;
                    }
                    int counter = 0;
                    // One byte per pixel, looked up in icns_colormap_8 and written as red, green
                    // and blue with alpha 255, which the mask step then overwrites.
                    for (uint i = 0; i < size; i++)
                    {
                        byte vp = temp[counter++];
                        icns_colormap_rgb_t crgb = icns_colormap_8[vp];

                        imgInfo.data[i*4] = crgb.r;
                        imgInfo.data[(i*4) + 1] = crgb.g;
                        imgInfo.data[(i*4) + 2] = crgb.b;
                        imgInfo.data[(i*4) + 3] = 255;
                    }
                }
                else if(element.elementType == ICNS_48x48_4BIT_DATA
                    || element.elementType == ICNS_32x32_4BIT_DATA
                    || element.elementType == ICNS_16x16_4BIT_DATA
                    || element.elementType == ICNS_16x12_4BIT_DATA)
                {
                    if(pd != 4)
                    {
                        return null;
                    }
                    byte element_data = 0;
                    int counter = 0;

                    for (uint i = 0; i < size; i++)
                    {
                        // Every second pixel loads a new byte; the high nibble is used first and
                        // the shift moves the low nibble up. The byte 0x3A gives index 3 for one
                        // pixel and index 10 for the next.
                        if (i % 2 == 0)
                        {
                            element_data = temp[counter++];
                        }
                        
                        int vp = ((element_data & 0xF0) >> 4);
                        // The compound shift on a byte keeps only 8 bits, so 0x3A becomes 0xA0
                        // rather than 0x3A0.
                        element_data <<= 4;
                        icns_colormap_rgb_t crgb = icns_colormap_4[vp];
                        
                        imgInfo.data[i*4] = crgb.r;
                        imgInfo.data[(i*4) + 1] = crgb.g;
                        imgInfo.data[(i*4) + 2] = crgb.b;
                        imgInfo.data[(i*4) + 3] = 255;
                         
                    }
                }
                else if(element.elementType == ICNS_48x48_1BIT_DATA
                    || element.elementType == ICNS_32x32_1BIT_DATA
                    || element.elementType == ICNS_16x16_1BIT_DATA
                    || element.elementType == ICNS_16x12_1BIT_DATA)
                {
                    if(pd != 1)
                    {
                        return null;
                    }
                    byte element_data = 0;
                    int counter = 0;

                    for (uint i = 0; i < size; i++)
                    {
                        // Eight pixels per byte, most significant bit first.
                        if (i % 8 == 0)
                        {
                            element_data = temp[counter++];
                        }
                        // A set bit gives black and a clear bit white, both with alpha 255: the
                        // byte 0xC0 draws two black pixels and then six white ones.
                        byte color = ((byte)(element_data & 0x80)) == 0 ? (byte)255 : (byte)0;
                        element_data <<= 1;
                        imgInfo.data[i*4] = color;
                        imgInfo.data[(i*4) + 1] = color;
                        imgInfo.data[(i*4) + 2] = color;
                        imgInfo.data[(i*4) + 3] = 255;
                         
                    }
                }
                else
                {
                    return null;
                }

                //finally set our img values to our new 32bit, 4 channel data
                imgInfo.imagePixelDepth = 8;
                // Marks the buffer as four 8-bit channels so the rest of the method treats it like
                // a decoded 32-bit image.
                imgInfo.imageChannels = 4;
                imgInfo.imageDataSize = tSize;
            }

            //we should have a 32bit argb image now, add the mask
            if(maskType == ICNS_128X128_8BIT_MASK
                || maskType == ICNS_48x48_8BIT_MASK
                || maskType == ICNS_32x32_8BIT_MASK
                || maskType == ICNS_16x16_8BIT_MASK)
            {
                // 8-bit masks copy one byte per pixel into offset 3, the alpha byte, of each
                // four-byte pixel; for 32x32 that is 1024 bytes.
                uint size = maskInfo.imageWidth * maskInfo.imageHeight;
                if((maskInfo.imagePixelDepth * maskInfo.imageChannels) != 8)
                {
                    return null;
                }

                int counter = 0;
                for(int i = 0; i < size; i++)
                {
                    imgInfo.data[(i*4) + 3] = maskInfo.data[counter++];
                }
            }
            else if(maskType == ICNS_48x48_1BIT_MASK
                || maskType == ICNS_32x32_1BIT_MASK
                || maskType == ICNS_16x16_1BIT_MASK
                || maskType == ICNS_16x12_1BIT_MASK)
            {
                // 1-bit masks are read eight pixels per byte, most significant bit first, like the
                // 1-bit image data.
                uint size = maskInfo.imageWidth * maskInfo.imageHeight;
                int counter = 0;
                if((maskInfo.imagePixelDepth * maskInfo.imageChannels) != 1)
                {
                    return null;
                }
                byte element_data = 0;
                for (uint i = 0; i < size; i++)
                {
                    if (i % 8 == 0)
                    {
                        element_data = maskInfo.data[counter++];
                    }
                    // The mapping is the reverse of the image bits: a set bit makes the pixel
                    // opaque (255) and a clear bit transparent (0).
                    byte color = ((byte)(element_data & 0x80)) == 0 ? (byte)0 : (byte)255;
                    element_data <<= 1;
                    imgInfo.data[(i*4) + 3] = color;      
                }
            }
            
            // The buffer now holds red, green, blue and mask alpha for each pixel, the layout
            // GetImageFromByteArray expects.
            return GetImageFromByteArray(imgInfo);
        }

        /// <summary>
        /// Loads fileName and returns a Bitmap from the first usable element, or null when none
        /// decodes or reading fails. Every payload is read into memory before any decoding starts,
        /// and the caller owns the returned bitmap.
        /// </summary>
        public static Bitmap CreateImageFromICNS(string fileName)
        {
            //It just gets pieces and loads one image, 
            //So, it will always get first image available

            Bitmap returnMe = null;
            
            try
            {
                // FileShare.ReadWrite lets the open succeed while other handles have the file open
                // for reading or writing; the reader and its stream close when the using block
                // ends.
                using(BinaryReader br = new BinaryReader(File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                {
                    //magic number
                    UInt32 magic = ReadUnaligned(br.ReadBytes(4));

                    /* File size (calculated) */
                    UInt32 eleFileSize = ReadUnaligned(br.ReadBytes(4));

                    /* First element */
                    ICNSElement firstElement = new ICNSElement();
                    // The two reads above consume the 8-byte file header, so this element header
                    // starts at offset 8.
                    firstElement.elementType = ReadUnaligned(br.ReadBytes(4));
                    // Subtracting the header size leaves elementSize counting only the payload.
                    firstElement.elementSize = ReadUnaligned(br.ReadBytes(4)) - ELEMENT_HEADER_SIZE;

                    if(firstElement.elementType == ICNS_TABLE_OF_CONTENTS)
                    {
                        // Each table entry is 8 bytes, type then length: a table length field of
                        // 40 gives elementSize 32 and 4 entries.
                        uint icnsEleCount = (firstElement.elementSize / 8);

                        List<ICNSElement> icnsEles = new List<ICNSElement>();

                        // Only headers are read here; the payloads follow after the whole table.
                        for(int i = 0; i < icnsEleCount; i++)
                        {
                            icnsEles.Add(
                                new ICNSElement()
                                {
                                    elementType = ReadUnaligned(br.ReadBytes(4)),
                                    elementSize = ReadUnaligned(br.ReadBytes(4)) - ELEMENT_HEADER_SIZE
                                });
                        }

                        // Payloads are read in table order, each after its own 8-byte header,
                        // which is skipped because the table already gave its type and length.
                        // This relies on the elements following the table in that same order.
                        for(int i = 0; i < icnsEles.Count; i++)
                        {
                            ICNSElement ele = icnsEles[i];

                            //read the 8bytes of element header to avoid again when parsing raw data
                            br.ReadBytes(ELEMENT_HEADER_SIZE);
                            // A short file gives short data here instead of throwing, except for
                            // lengths above int.MaxValue.
                            ele.data = ReadElementData(br, ele.elementSize);
                        
                            // ICNSElement is a struct, so the changed copy has to be stored back
                            // into the list.
                            icnsEles[i] = ele;
                        }

                        foreach(ICNSElement e in icnsEles)
                        {
                            // Each element is offered in turn with the whole list as the pool to
                            // search for its mask; the first non-null bitmap ends the search.
                            returnMe = CreateImageFromElementWithMask(e, icnsEles);
                            if(returnMe != null)
                            {
                                break;
                            }
                        }
                    }
                    else
                    {
                        //not table of contents (possibly just a icon)
                        List<ICNSElement> icnsEles = new List<ICNSElement>();
                
                        //the first element is already read but need raw data
                        firstElement.data = ReadElementData(br, firstElement.elementSize);

                        //we need to treat it as if it were supposed to be in the table of contents
                        icnsEles.Add(firstElement);
                
                        // Without a table of contents, the elements are tried in file order,
                        // as with one. A trailing fragment shorter than 8 bytes makes
                        // ReadUnaligned throw, which ends the load with null.
                        while (br.BaseStream.Position < br.BaseStream.Length)
                        {
                            // Each further header is read at the current position, directly after
                            // the previous payload.
                            ICNSElement nextElement = new ICNSElement()
                            {
                                elementType = ReadUnaligned(br.ReadBytes(4)),
                                elementSize = ReadUnaligned(br.ReadBytes(4)) - ELEMENT_HEADER_SIZE
                            };

                            // After a clamped read the stream sits at its end, so the loop stops.
                            nextElement.data = ReadElementData(br, nextElement.elementSize); 
                            icnsEles.Add(nextElement);
                        }

                        //just return the first one we find we can use
                        foreach(ICNSElement e in icnsEles)
                        {
                            // Same first-success rule as the table-of-contents branch.
                            returnMe = CreateImageFromElementWithMask(e, icnsEles);
                            if(returnMe != null)
                            {
                                break;
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Errors from opening, reading or oversize lengths are logged and end the load,
                // and returnMe keeps the null it had.
                ProgramShell.ProgramShell.EchoToLog(ex);
            }

            // Null when the file could not be read or no element produced a bitmap.
            return returnMe;
        }
    
        #endregion

    }
}
