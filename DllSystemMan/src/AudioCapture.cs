/*
 * Streams PCM audio from a stored WAV talk file into a queue for encoding. The constructor calls
 * CreateCaptureBuffer. That method stops any earlier run, picks the newest file in .\Talk for this
 * talk index and checks its header. It then sizes read chunks by codec, creates a native audio
 * handle and starts two threads: AudioCaptureThread, which reads the file into m_AudioQueue, and
 * AudioEncodeThread. The m_bCapturing flag is shared by the threads and the caller; setting
 * bCapturing to false disposes the object, which joins both threads, releases the native handle
 * and empties the queue.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Collections.Generic;
using System.Diagnostics;

using LogLib;
using CommonLib;
using CommonLib.Channels;
using CommonLib.Channels.Entities;
using CommonLib.Control;

namespace DllSystemMan
{
	internal partial class AudioCapture : IDisposable
	{
		public Del_TalkMediaData m_OnTalkMediaData;

		/// <summary>
		/// Its m_nIndex is the file-name prefix that CreateCaptureBuffer matches in the Talk
		/// folder.
		/// </summary>
		private TalkInfo m_talkInfo;
		private Camera   m_camChannel;
		private TalkEntity m_talkEntity;
		private string m_strFileName;
		// wav File Length
		private int    m_nWaveLength;
		/// <summary>
		/// Set true just before the threads start; the capture loop leaves after its next enqueue
		/// once this turns false.
		/// </summary>
		private bool   m_bCapturing;
		/// <summary>
		/// True while the capture thread is reading the file, and kept true for one second after
		/// the last chunk is queued.
		/// </summary>
		private bool   m_bLoading;
		private Thread m_hCaptureThread;
		private Thread m_hEncodeThread;
		/// <summary>
		/// Holds raw chunks of m_nWaveLength bytes read by the capture thread; the enqueue is done
		/// under a lock on the queue itself.
		/// </summary>
		private Queue<byte[]> m_AudioQueue = new Queue<byte[]>();
		private byte[] m_btAudioBuf;
		private int m_nAvgBytesPerSec;

		// Encoder
		private nint m_pAEncID = IntPtr.Zero;
		private long m_nOnTalkMediaDataTime = 0;

		#region --------------------[Native Method]--------------------
		/// <summary>
		/// Native entry points for an audio handle; the handle lives in m_pAEncID and is freed with
		/// DEC_Release in ReleaseCaptureBuffer.
		/// </summary>
		[DllImport("DecoderLib.dll", EntryPoint = "DEC_CreateAudio", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr DEC_CreateAudio(int nDecType);

		[DllImport("DecoderLib.dll", EntryPoint = "DEC_Release", CallingConvention = CallingConvention.Cdecl)]
		public static extern void DEC_Release(IntPtr hDecID);

		[DllImport("DecoderLib.dll", EntryPoint = "DEC_EncodeAudio", CallingConvention = CallingConvention.Cdecl)]
		public static extern int DEC_EncodeAudio(IntPtr hDecID, IntPtr pInBuf, int nInLength, IntPtr pOutBuf, ref int pnOutLength);
		#endregion --------------------[Native Method]--------------------

		public AudioCapture(Del_TalkMediaData d_OnTalkMediaData, TalkInfo talkInfo, Camera camChannel, TalkEntity entity)
		{
			m_OnTalkMediaData = d_OnTalkMediaData;
			m_talkInfo = talkInfo;
			m_camChannel = camChannel;
			m_talkEntity = entity;
			// Capture starts here: the buffer, the native handle and both threads are set up
			// before the constructor returns, as long as a matching file with a valid header
			// exists.
			CreateCaptureBuffer(entity.m_nCodec, entity.m_nSampleRate, entity.m_nBitsPerSample, entity.m_nChannel, entity.m_nFrameSize);
		}

		/// <summary>
		/// Does no cleanup, so threads and the native handle are freed only through Dispose or by
		/// setting bCapturing to false.
		/// </summary>
		~AudioCapture()
		{
		}

		public void Dispose()
		{
			ReleaseCaptureBuffer();
			GC.SuppressFinalize(this);
		}

		public void CreateCaptureBuffer(CODEC_TYPE nCodec, int nSamplesPerSecond, short nBitsPerSample, short nChannels, int nFrameLength)
		{
			int decoderType = 0;
			// Stops the threads and releases any earlier handle first, so a second call restarts
			// capture instead of running two sets of threads.
			ReleaseCaptureBuffer();

			// A channel count of zero is treated as mono.
			if(nChannels == 0)
			{
				nChannels = 1;
			}

			// PCM bytes per second; for example, 8000 Hz, 1 channel and 16 bits give 8000 * 1 * 16
			// / 8 = 16000.
			m_nAvgBytesPerSec = nSamplesPerSecond * nChannels * nBitsPerSample / 8;

			try
			{
				string dirPath = ".\\Talk";
				if (Directory.Exists(dirPath))
				{
					DirectoryInfo di = new DirectoryInfo(dirPath);

					List<FileInfo> lstFileInfo = new List<FileInfo>(di.GetFiles());
					// Keeps files whose names split on '_' into at least three parts, with the
					// first part equal to this talk's index; for index 3, "3_12_x.wav" matches.
					List<FileInfo> filteredFiles = lstFileInfo.FindAll(obj =>
					{
						string[] nameparts = obj.Name.Split(new char[] { '_' });
						return nameparts.Length >= 3 && nameparts[0] == m_talkInfo.m_nIndex.ToString();

					});
					int MaxTalkNo = 0;
					string lastFileName = "";
					// Takes the second part as the talk number and keeps the name of the highest;
					// on a tie, the later file in enumeration order wins. With 3_5, 3_12 and 3_7
					// in that order, MaxTalkNo ends at 12 and lastFileName at 3_12, because 7 no
					// longer equals the maximum.
					foreach (FileInfo data in filteredFiles)
					{
						string[] nameparts = data.Name.Split(new char[] { '_' });
						string talkNumStr = nameparts.Length >= 3 ? nameparts[1] : "0";
						int temptalkno = 0;
						// A number that cannot be parsed counts as 0.
						int.TryParse(talkNumStr, out temptalkno);
						MaxTalkNo = Math.Max(MaxTalkNo, temptalkno);
						if(temptalkno == MaxTalkNo)
							lastFileName = data.Name;
					}
					
					m_strFileName = ".\\Talk\\" + lastFileName;
				}
				// Null only when the Talk folder was missing on every call so far; a later call
				// with no folder keeps the earlier name.
				if (m_strFileName == null)
				{
					LogLib.LogManager.OutputDebugString("[ERROR] AudioCapture CreateCaptureBuffer - m_strFileName is null");
					return;
				}

				// When no file matched, the path names the folder itself; opening it throws inside
				// CheckIsWavHeaderData, which catches the error and returns false.
				if (CheckIsWavHeaderData(m_strFileName) == false)
				{
					LogLib.LogManager.OutputDebugString("[ERROR] AudioCapture CreateCaptureBuffer - m_strFileName is invaild");
					return;
				}

				// Chooses the chunk size read per queue item and the decoder type passed to
				// DEC_CreateAudio. Sizes built from nFrameLength use integer math: for G726_32
				// with a frame of 120, 120 * 2 / 3 * 8 = 640.
				switch (nCodec)
				{
					case CODEC_TYPE.G711_ULAW:
						{
							m_nWaveLength = nFrameLength * 2;
							decoderType = 4096;
							break;
						}

					case CODEC_TYPE.G711_ALAW:
						{
							m_nWaveLength = 2048;
							decoderType = 4097;
							break;
						}

					case CODEC_TYPE.G726_16:
						{
							m_nWaveLength = nFrameLength * 2;
							decoderType = 4098;
							break;
						}

					case CODEC_TYPE.G726_24:
						{
							m_nWaveLength = nFrameLength * 2;
							decoderType = 4099;
							break;
						}

					case CODEC_TYPE.G726_32:
						{
							m_nWaveLength = nFrameLength * 2 / 3 * 8;
							decoderType = 4100;
							break;
						}

					case CODEC_TYPE.AC3:
						{
							m_nWaveLength = 8192;
							decoderType = 4102;
							break;
						}

					case CODEC_TYPE.MPEG_1:
						{
							m_nWaveLength = 2048;
							decoderType = 4103;
							break;
						}

					case CODEC_TYPE.AAC:
						{
							m_nWaveLength = 3200;
							decoderType = 4104;
							break;
						}

					case CODEC_TYPE.AAC_PLUS:
						{
							m_nWaveLength = 3200;
							decoderType = 4105;
							break;
						}

					// Unlisted codecs leave decoderType at 0 and the chunk size at 0, so the
					// capture thread's first read returns no bytes and it queues nothing.
					default:
						{
							m_nWaveLength = 0;
							break;
						}
				}

				// If no handle is created, capture does not start and no threads run.
				if ((m_pAEncID = DEC_CreateAudio(decoderType)) == IntPtr.Zero)
				{
					return;
				}

				// Reuses the work buffer across restarts and sets it to 20000 bytes.
				if (m_btAudioBuf == null)
				{
					m_btAudioBuf = new byte[20000];
				}
				else
				{
					Array.Resize(ref m_btAudioBuf, 20000);
				}

				// Set before the threads start so the capture loop sees it as true from the first
				// chunk.
				m_bCapturing = true;
				Thread readthread = new Thread(AudioCaptureThread);
				m_hCaptureThread = readthread;
				readthread.Start();

				Thread Capture = new Thread(AudioEncodeThread);
				m_hEncodeThread = Capture;
				Capture.Start();
			}
			catch (Exception err)
			{
				Trace.WriteLine("[EXCEPTION] CreateCaptureBuffer() : " + err.Message);
			}
		}

		/// <summary>
		/// Waits up to five seconds for each thread before aborting it. The encode thread is
		/// stopped before the capture thread, and the native handle is freed only after both have
		/// ended.
		/// </summary>
		private void ReleaseCaptureBuffer()
		{
			try
			{
				if (m_hEncodeThread != null)
				{
					if (m_hEncodeThread.Join(5000) == false && m_hEncodeThread.IsAlive)
					{
						m_hEncodeThread.Abort();
						m_hEncodeThread.Join();
					}

					m_hEncodeThread = null;
				}

				if (m_hCaptureThread != null)
				{
					if (m_hCaptureThread.Join(5000) == false && m_hCaptureThread.IsAlive)
					{
						m_hCaptureThread.Abort();
						m_hCaptureThread.Join();
					}

					m_hCaptureThread = null;
				}

				if (m_pAEncID != IntPtr.Zero)
				{
					DEC_Release(m_pAEncID);
					m_pAEncID = IntPtr.Zero;
				}

				// Queue 안 비워 줄 시 Client 단에서 송출 시 재생되는 버그 발생
				m_AudioQueue.Clear();
			}
			catch (Exception err)
			{
				Trace.WriteLine("[EXCEPTION] ReleaseCaptureBuffer() : " + err.Message + " \n Err Loacate: " + err.StackTrace);
			}
		}

		/// <summary>
		/// Opens the chosen file and skips the 44 bytes that CheckIsWavHeaderData reads as the
		/// header. The rest is queued in chunks of m_nWaveLength bytes, and the last chunk may be
		/// shorter.
		/// </summary>
		public void AudioCaptureThread()
		{
			try
			{
				byte[] bReadBytes;

				FileStream fileStream = new FileStream(m_strFileName, FileMode.Open, FileAccess.Read);
				BinaryReader binaryReader = new BinaryReader(fileStream);
				binaryReader.ReadBytes(44);
				bReadBytes = new byte[m_nWaveLength];
				m_bLoading = true;

				// 전체 wav PCM 파일을 읽고 m_AudioQueue에 넣어준다.
				while ((bReadBytes = binaryReader.ReadBytes(m_nWaveLength)).Length != 0)
				{
					int nTimeWait = 0;
					// Back-pressure: while more than 50 chunks are waiting, it polls every 10 ms,
					// but after about 50 polls (roughly half a second) it gives up and enqueues
					// anyway.
					while (m_AudioQueue.Count > 50)
					{
						nTimeWait++;
						if (nTimeWait > 50)
						{
							break;
						}

						Thread.Sleep(10);
					}
					lock (m_AudioQueue)
					{
						m_AudioQueue.Enqueue(bReadBytes);
					}

					// Checked after the enqueue, so one more chunk is queued after capture is
					// switched off.
					if (m_bCapturing == false)
						break;

					Thread.Sleep(10);
				}

				// Keeps m_bLoading true for one more second after the last chunk before the file
				// is closed.
				Thread.Sleep(1000);

				m_bLoading = false;

				binaryReader.Close();
				fileStream.Close();
			}
			catch (ThreadAbortException err)
			{
				Trace.WriteLine("[EXCEPTION] AudioCapture.AudioCaptureThread : " + err.Message);
			}
			catch (Exception err)
			{
				Trace.WriteLine("[EXCEPTION] AudioCapture.AudioCaptureThread : " + err.Message);
			}
		}

		/// <summary>
		/// Setting false disposes the object: the threads are joined, the handle released and the
		/// queue emptied. Setting true only changes the flag and does not restart capture.
		/// </summary>
		public bool bCapturing
		{
			get { return m_bCapturing; }
			set
			{
				m_bCapturing = value;

				if (m_bCapturing == false)
				{
					Dispose();
				}
			}
		}

		public Camera CamChannel
		{
			get { return m_camChannel; }
		}
		/// <summary>
		/// Returns true only when bytes 0-3 match RIFF, bytes 8-11 match WAVE and bytes 12-15 match
		/// FMT. A file shorter than 16 bytes makes an index throw, which is caught and gives false
		/// because fewer than three checks passed; a missing file also gives false.
		/// </summary>
		public bool CheckIsWavHeaderData(string soundFile)
		{
			int nValidCnt = 0;
			try
			{
				//Wav Header RIFF 부분의 시작을 나타내는 값
				byte[] RIFF = { (byte)0x52, (byte)0x49, (byte)0x46, (byte)0x46 };
				byte[] WAVE = { (byte)0x57, (byte)0x41, (byte)0x56, (byte)0x45 };
				byte[] FMT = { (byte)0x66, (byte)0x6d, (byte)0x74, (byte)0x20 };

				byte[] header = new byte[44];

				FileStream fileStream = new FileStream(soundFile, FileMode.Open, FileAccess.Read);
				BinaryReader binaryReader = new BinaryReader(fileStream);
				header = binaryReader.ReadBytes(44);

				if ((header[0] == RIFF[0]) && (header[1] == RIFF[1]) && (header[2] == RIFF[2]) && (header[3] == RIFF[3]))
				{
					nValidCnt++;
				}

				if ((header[8] == WAVE[0]) && (header[9] == WAVE[1]) && (header[10] == WAVE[2]) && (header[11] == WAVE[3]))
				{
					nValidCnt++;
				}

				if ((header[12] == FMT[0]) && (header[13] == FMT[1]) && (header[14] == FMT[2]) && (header[15] == FMT[3]))
				{
					nValidCnt++;
				}

				binaryReader.Close();
				fileStream.Close();

				if (nValidCnt == 3)
				{
					return true;
				}

				return false;
			}
			catch (Exception err)
			{
				Trace.WriteLine(err.ToString());
			}

			if (nValidCnt == 3)
			{
				return true;
			}
			return false;
		}
	}
}
