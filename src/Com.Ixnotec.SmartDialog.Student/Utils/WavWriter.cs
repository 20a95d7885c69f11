/*
 * Writes raw PCM bytes into a WAV file. It first leaves room for the 44-byte header, appends audio
 * after it, and on Close goes back and writes the header with sizes taken from the final stream
 * length. Callers use Create, then any number of Write calls, then Close or Dispose. The header is
 * built by marshalling a nested sequential struct into its byte layout, so field order must match
 * the file layout.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace Com.Ixnotec.SmartDialog.Student.Utils
{
    /// <summary>
    /// Write pcm to wav file
    /// </summary>
    public class WavWriter : IDisposable
    {
        private ushort _channels;
        private uint _sampleRate;
        private ushort _bitsPerSample;
        private FileStream _stream;

        public static WavWriter Create(string fileName, ushort channels, uint sampleRate, ushort bitsPerSample)
        {
            return new WavWriter(fileName, channels, sampleRate, bitsPerSample);
        }

        private WavWriter(string fileName, ushort channels, uint sampleRate, ushort bitsPerSample)
        {
            _stream = File.Open(fileName, FileMode.Create);

            _channels = channels;
            _sampleRate = sampleRate;
            _bitsPerSample = bitsPerSample;

            // Moves past the header size so the first Write lands at the start of the data chunk.
            _stream.Seek(Marshal.SizeOf(typeof(WavPCMFileHeader)), SeekOrigin.Begin);
        }

        public void Write(byte[] data)
        {
            _stream.Write(data);
        }

        public void Write(Stream stream)
        {
            // Copies from the source stream's current position to its end.
            stream.CopyTo(_stream);
        }

        /// <summary>
        /// Data size is the total length minus the header, which holds because Write only appends
        /// after the reserved space.
        /// </summary>
        public void Close()
        {
            // A repeated Close or Dispose does nothing once the stream is cleared.
            if (_stream == null)
            {
                return;
            }
            _stream.Seek(0, SeekOrigin.Begin);
            WavPCMFileHeader header = new WavPCMFileHeader(
                _channels,
                _sampleRate,
                _bitsPerSample,
                (uint)(_stream.Length - Marshal.SizeOf(typeof(WavPCMFileHeader))));
            // Overwrites the reserved leading bytes with the finished header.
            _stream.Write(StructToBytes(header));
            _stream.Close();
            _stream = null!;
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// Copies the struct into unmanaged memory to get its marshalled bytes. The memory is freed
        /// in finally even when marshalling fails.
        /// </summary>
        private static byte[] StructToBytes<T>(T obj)
        {
            int size = Marshal.SizeOf(typeof(T));
            IntPtr structPtr = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.StructureToPtr(obj!, structPtr, false);
                byte[] bytes = new byte[size];
                Marshal.Copy(structPtr, bytes, 0, size);
                return bytes;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in StructToBytes ! " + ex.Message);
            }
            finally
            {
                Marshal.FreeHGlobal(structPtr);
            }
        }
    }

    /// <summary>
    /// RIFF, fmt and data chunk headers in file order: 12 + 24 + 8 = 44 bytes.
    /// </summary>
    internal struct WavPCMFileHeader
    {
        private RIFF riff;
        private Format format;
        private Data data;

        public WavPCMFileHeader()
        {
            riff = new RIFF();
            format = new Format();
            data = new Data();
        }

        /// <summary>
        /// Calls this() first so the chunk tags are filled before sizes are set.
        /// </summary>
        public WavPCMFileHeader(ushort nCh, uint nSampleRate, ushort bitsPerSample, uint dataSize) : this()
        {
            // The RIFF size counts bytes after its own field: 4 for WAVE, 24 for fmt and 8 for the
            // data header, plus the data.
            riff.fileLength = 36 + dataSize;
            // Format tag 1 is uncompressed PCM in the WAV format.
            format.formatTag = 1;
            format.channels = nCh;                
            format.samplesPerSec = nSampleRate;      
            // For 16 kHz mono 16-bit audio: 16000 * 1 * 16 / 8 = 32000 bytes per second and a
            // blockAlign of 2.
            format.avgBytesPerSec = nSampleRate * nCh * bitsPerSample / 8;  
            format.blockAlign = (ushort)(nCh * bitsPerSample / 8);                       
            format.bitsPerSample = bitsPerSample;            
            data.dataLength = dataSize;              
        }

        private struct RIFF
        {
            /// <summary>
            /// The four tag bytes, size and four format bytes sit in this order in the file.
            /// </summary>
            private byte r, i, f, t;
            public uint fileLength;
            private byte w, a, v, e;

            public RIFF()
            {
                r = (byte)'R';
                i = (byte)'I';
                f = (byte)'F';
                t = (byte)'F';
                fileLength = 0;
                w = (byte)'W';
                a = (byte)'A';
                v = (byte)'V';
                e = (byte)'E';
            }
        }

        private struct Format
        {
            private byte f, m, t, s;
            /// <summary>
            /// Size of the fmt body that follows: 2 + 2 + 4 + 4 + 2 + 2 = 16 bytes.
            /// </summary>
            public uint blockSize;
            public ushort formatTag;
            public ushort channels;
            public uint samplesPerSec;
            public uint avgBytesPerSec;
            public ushort blockAlign;
            public ushort bitsPerSample;

            public Format()
            {
                f = (byte)'f';
                m = (byte)'m';
                t = (byte)'t';
                s = (byte)' ';
                blockSize = 16;
                formatTag = 0;
                channels = 0;
                samplesPerSec = 0;
                avgBytesPerSec = 0;
                blockAlign = 0;
                bitsPerSample = 0;
            }
        }

        private struct Data
        {
            private byte d, a, t, a2;
            /// <summary>
            /// Number of PCM bytes after this header.
            /// </summary>
            public uint dataLength;
            public Data()
            {
                d = (byte)'d';
                a = (byte)'a';
                t = (byte)'t';
                a2 = (byte)'a';
                dataLength = 0;
            }
        }
    }
}
