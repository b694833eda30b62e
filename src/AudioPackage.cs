using System;
using System.Linq;
using System.Text;

namespace Quaravel.Tools
{
	public class AudioPackage : Package
	{
        public enum Offset
        {
            AUDIO_RUN_NUMBER = 0,
            AUDIO_SOURCE = 4,
            AUDIO_CODEC = 8,
            AUDIO_QUALITY = 12,
            AUDIO_DEST_COUNT = 13,
            AUDIO_DEST = 14,
            AUDIO_DEST_TYPE = 18
        };
        public enum DestType
        {
            CHANNEL = 0,
            VCHANNEL = 1,
            VOICEGROUP = 2
        };

        /// <summary>
        /// Create an Audio Package from Package
        /// </summary>
        /// <param name="p">Package</param>
        public AudioPackage(Package p) : base(p.getEncryption())
        {
            type = Package.Type.BINARY;
            length = p.getLength();
            data = p.getData();
        }

        /// <summary>
        /// Create an Audio Package Object
        /// </summary>
        /// <param name="enc">Encryption</param>
        public AudioPackage(Encryption enc) : base(enc)
        {
            type = Package.Type.BINARY;
        }

        /// <summary>
        /// Create an Audio Package Object
        /// </summary>
        /// <param name="enc">Encryption</param>
        /// <param name="datalen">Audio Data Length in Bytes</param>
        /// <param name="destcount">Amount of destinations</param>
        public AudioPackage(Encryption enc, int datalen, int destcount)
            : base(enc)
        {
            type = Package.Type.BINARY;
            allocate(datalen, destcount);
        }

        /// <summary>
        /// Allocates the data in the Audio Package
        /// </summary>
        /// <param name="audiolen">Audio Data Length in Bytes</param>
        /// <param name="destcount">Amount of destinations</param>
        public void allocate(int audiolen, int destcount)
        {
            length = audiolen + (int)Offset.AUDIO_DEST + destcount * 5;
            data = new byte[length];
            setAudioDestCount(destcount);
        }

        #region Private

        /// <summary>
        /// Writes a 32bit value into the package data
        /// </summary>
        /// <param name="writeat">Write index</param>
        /// <param name="value">32bit value</param>
        private void writeInt32(int writeat, int value)
        {
            Byte[] bytes = BitConverter.GetBytes(value);
            data[writeat] = bytes[0];
            data[writeat + 1] = bytes[1];
            data[writeat + 2] = bytes[2];
            data[writeat + 3] = bytes[3];
        }

        /// <summary>
        /// Writes a ASCII string into the package data
        /// </summary>
        /// <param name="writeat">Write index</param>
        /// <param name="str">String</param>
        private void writeString(int writeat, string str)
        {
            Byte[] bytes = Encoding.ASCII.GetBytes(str);
            for (int i = 0; i < bytes.Length; i++)
            {
                data[writeat + i] = bytes[i];
            }
        }

        /// <summary>
        /// Reads a 32bit value from the package data
        /// </summary>
        /// <param name="readat">Read index</param>
        /// <returns>32bit value</returns>
        private int readInt32(int readat)
        {
            return BitConverter.ToInt32(data, readat);
        }

        /// <summary>
        /// Reads a string from the package data
        /// </summary>
        /// <param name="readat">Read index</param>
        /// <param name="len">Length of string</param>
        /// <returns>String</returns>
        private string readString(int readat, int len)
        {
            return Encoding.ASCII.GetString(data, readat, len);
        }

        #endregion

        /// <summary>
        /// Sets the run number of the Audio Package
        /// </summary>
        /// <param name="nr">Run Number</param>
        public void setRunNumber(int nr)
        {
            writeInt32((int)Offset.AUDIO_RUN_NUMBER, nr);
        }

        /// <summary>
        /// Gets the run number of the Audio Package
        /// </summary>
        /// <returns>Run Number</returns>
        public int getAudioRunNumber()
        {
            return readInt32((int)Offset.AUDIO_RUN_NUMBER);
        }

        /// <summary>
        /// Sets the audio source of the Audio Package
        /// </summary>
        /// <param name="id">Channel ID</param>
        public void setAudioSource(int id)
        {
            writeInt32((int)Offset.AUDIO_SOURCE,id);
        }

        /// <summary>
        /// Gets the audio source of the Audio Package
        /// </summary>
        /// <returns>Channel ID</returns>
        public int getAudioSource()
        {
            return readInt32((int)Offset.AUDIO_SOURCE);
        }

        /// <summary>
        /// Sets the amount of destinations the audio source has
        /// </summary>
        /// <param name="count">Destinations</param>
        public void setAudioDestCount(int count)
        {
            data[(int)Offset.AUDIO_DEST_COUNT] = (byte)count;
        }

        /// <summary>
        /// Gets the amount of destinations the audio source has
        /// </summary>
        /// <returns>Destinations</returns>
        public int getAudioDestCount()
        {
            int count = data[(int)Offset.AUDIO_DEST_COUNT];
            int available = (data.Length - (int)Offset.AUDIO_DEST) / 5;
            return Math.Min(count, Math.Max(available, 0));
        }

        /// <summary>
        /// Gets the destination audio source
        /// </summary>
        /// <param name="index">Which destination</param>
        /// <returns>Audio Destination</returns>
        public int getAudioDest(int index)
        {
            return readInt32((int)Offset.AUDIO_DEST + index * 5);
        }

        /// <summary>
        /// Sets the destination audio source
        /// </summary>
        /// <param name="index">Which destination</param>
        /// <param name="id">ID</param>
        public void setAudioDest(int index, int id)
        {
            writeInt32((int)Offset.AUDIO_DEST + index * 5, id);
        }

        /// <summary>
        /// Sets the audio destination type of a destination
        /// </summary>
        /// <param name="index">Which destination</param>
        /// <param name="t">Type</param>
        public void setAudioDestType(int index, DestType t)
        {
            data[(int)Offset.AUDIO_DEST_TYPE + index * 5] = (byte)t;
        }

        /// <summary>
        /// Gets the audio destination type of a destination
        /// </summary>
        /// <param name="index">Which destination</param>
        /// <returns>Type</returns>
        public DestType getAudioDestType(int index)
        {
            return (DestType)data[(int)Offset.AUDIO_DEST_TYPE + index * 5];
        }

        /// <summary>
        /// Sets the audio codec
        /// </summary>
        /// <param name="name">Codec name</param>
        public void setAudioCodec(string name)
        {
            writeString((int)Offset.AUDIO_CODEC,name);
        }

        /// <summary>
        /// Gets the audio codec
        /// </summary>
        /// <returns>Codec Name</returns>
        public string getAudioCodec()
        {
            return readString((int)Offset.AUDIO_CODEC,4);
        }

        /// <summary>
        /// Sets the audio codec quality
        /// </summary>
        /// <param name="q">Quality</param>
        public void setAudioQuality(int q)
        {
            data[(int)Offset.AUDIO_QUALITY] = (byte)q;
        }

        /// <summary>
        /// Gets the audio codec quality
        /// </summary>
        public int getAudioQuality()
        {
            return data[(int)Offset.AUDIO_QUALITY];
        }

        /// <summary>
        /// Sets the audio data in the Audio Package
        /// </summary>
        /// <param name="data">Audio Data</param>
        /// <param name="len">Audio data length</param>
        public void setAudioData(Byte [] data, int len)
        {
            //Shift the frame's data
            Array.Copy(data, 0, this.data, (int)Offset.AUDIO_DEST + getAudioDestCount() * 5, len);
        }

        /// <summary>
        /// Gets the audio data
        /// </summary>
        /// <param name="data">Output audio data buffer</param>
        /// <param name="length">Length of audio data in the buffer</param>
        public void getAudioData(Byte[] data, ref int length)
        {
            int index = (int)Offset.AUDIO_DEST + getAudioDestCount() * 5;
            length = Math.Max(Math.Min(this.length, this.data.Length) - index, 0);
            Array.Copy(this.data, index, data, 0, length);
        }
	}
}
