using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;

using CommonLib;

namespace DllSystemMan
{
	internal partial class AudioCapture
	{
		/// <summary>
		/// Takes the PCM chunks the reader queues, encodes each with the talk entity's codec and
		/// hands the frame to the camera as MP_TALK_DATA, paced so that frames go out no faster
		/// than they play (chunk bytes / m_nAvgBytesPerSec). It ends when capturing stops, or when
		/// the reader has finished loading and the queue is empty.
		/// </summary>
		public void AudioEncodeThread()
		{
			IntPtr pInBuf = IntPtr.Zero;
			IntPtr pOutBuf = IntPtr.Zero;
			try
			{
				pOutBuf = Marshal.AllocHGlobal(m_btAudioBuf.Length);
				Stopwatch clock = Stopwatch.StartNew();
				m_nOnTalkMediaDataTime = 0;

				while (m_bCapturing)
				{
					byte[] btChunk = null;
					lock (m_AudioQueue)
					{
						if (m_AudioQueue.Count > 0)
							btChunk = m_AudioQueue.Dequeue();
					}

					if (btChunk == null)
					{
						// The reader sets m_bLoading once it opens the file and clears it a
						// second after the last chunk.
						if (m_bLoading == false && m_nOnTalkMediaDataTime > 0)
							break;
						Thread.Sleep(10);
						continue;
					}

					pInBuf = Marshal.AllocHGlobal(btChunk.Length);
					Marshal.Copy(btChunk, 0, pInBuf, btChunk.Length);
					int nOutLength = m_btAudioBuf.Length;
					int nRet = DEC_EncodeAudio(m_pAEncID, pInBuf, btChunk.Length, pOutBuf, ref nOutLength);
					Marshal.FreeHGlobal(pInBuf);
					pInBuf = IntPtr.Zero;
					if (nRet < 0 || nOutLength <= 0)
						continue;

					byte[] btFrame = new byte[nOutLength];
					Marshal.Copy(pOutBuf, btFrame, 0, nOutLength);

					// The frame goes out when the audio sent before it has played.
					long nWait = m_nOnTalkMediaDataTime - clock.ElapsedMilliseconds;
					if (nWait > 0)
						Thread.Sleep((int)nWait);
					m_OnTalkMediaData(m_camChannel.Uuid, m_camChannel.ParentUuid, m_talkEntity.m_nCodec, btFrame,
					                  REQ_TYPE.MP_TALK_DATA, MEDIA_CONTROL.START, m_talkInfo);
					m_nOnTalkMediaDataTime = Math.Max(m_nOnTalkMediaDataTime, clock.ElapsedMilliseconds) +
					                         (m_nAvgBytesPerSec > 0 ? btChunk.Length * 1000L / m_nAvgBytesPerSec : 0);
				}
			}
			catch (ThreadAbortException err)
			{
				Trace.WriteLine("[EXCEPTION] AudioCapture.AudioEncodeThread : " + err.Message);
			}
			catch (Exception err)
			{
				Trace.WriteLine("[EXCEPTION] AudioCapture.AudioEncodeThread : " + err.Message);
			}
			finally
			{
				if (pInBuf != IntPtr.Zero)
					Marshal.FreeHGlobal(pInBuf);
				if (pOutBuf != IntPtr.Zero)
					Marshal.FreeHGlobal(pOutBuf);
			}
		}
	}
}
