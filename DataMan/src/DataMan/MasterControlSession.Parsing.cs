/*
 * Turns payloads received by the master control session into typed objects, and sends one request.
 * The XML parser copies a slice of a byte buffer, reads each element's numeric "type" attribute,
 * builds the matching struct and appends it to a single flat list. Child elements go into the same
 * list right after their parent, so consumers must read the list in order. Log payloads are read
 * either as XML LOG elements or as back-to-back marshalled structs. CopyField writes string bytes
 * into fixed-size byte-array fields, and RequestInternetTime builds a command header and hands it
 * to the socket connection.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using DataMan.Structs;
using System.Runtime.InteropServices;
using DataMan.Enumerations;
using DataMan.Diagnostics;
using DataMan.Utility;

namespace DataMan
{
	internal sealed partial class MasterControlSession : ControlSession
	{
		/// <summary>
		/// Empties objList before filling it, but only appends to videoInfoList, so any entries
		/// already in that list are kept. The parse runs over a private copy of size bytes taken
		/// from objStructs at offset.
		/// </summary>
		private void ParseXmlList(ref List<VNP_BASE_UNIT> objList, ref List<VideoInfo> videoInfoList, byte[] objStructs, int offset, int size)
		{
			if (objList.Count > 0)
			{
				objList.Clear();
			}

			byte[] xmlByteData = new byte[size];
			// Array.Copy throws ArgumentException when offset + size runs past the end of
			// objStructs, so callers must pass a range that lies inside the buffer.
			Array.Copy(objStructs, offset, xmlByteData, 0, xmlByteData.Length);

			XMLHelper xml = new XMLHelper(xmlByteData, 0);

			XMLHelper root = xml.GetRootXml();

			// A payload with no root returns at this point, leaving objList empty because it was
			// cleared above.
			if (root == null)
				return;

			string strType = root.GetAttribute("type");

			// List order follows the order in which GetAllXmls returns elements, and parents come
			// before the children added in their case.
			foreach (XMLHelper item in xml.GetAllXmls())
			{
				strType = item.GetAttribute("type");
				// An empty type attribute becomes 0. A non-numeric one makes Convert.ToInt32 throw
				// FormatException, which ends the parse with objList only partly filled.
				VNPE_DEVICE_TYPE type = (strType == "" ? 0 : (VNPE_DEVICE_TYPE)Convert.ToInt32(strType));
				// There is no default branch, so an element whose type matches no case is skipped
				// and adds nothing.
				switch (type)
				{
					case VNPE_DEVICE_TYPE.VNP_OTYPE_ENCODER:
					case VNPE_DEVICE_TYPE.VNP_OTYPE_DVR:
					case VNPE_DEVICE_TYPE.VNP_OTYPE_IPDOME:
					case VNPE_DEVICE_TYPE.VNP_OTYPE_NIW:
						VNP_DEVICE vnpDevice = item.XmlToObj<VNP_DEVICE>();
						objList.Add(vnpDevice);
						break;
					case VNPE_DEVICE_TYPE.VNP_OTYPE_CAMERA:
						VNP_CAMERA vnpCam = item.XmlToObj<VNP_CAMERA>();
						objList.Add(vnpCam);
						// Each ALARM child is added immediately after its camera, so the alarms
						// can be tied back to the camera by their position in the list.
						foreach (XMLHelper alarmXml in item.GetXmlsByNames("ALARM"))
						{
							objList.Add(alarmXml.XmlToObj<VNP_ALARM_IN>());
						}
						break;
					case VNPE_DEVICE_TYPE.VNP_OTYPE_ALARM_IN:
						{
							VNP_ALARM_IN vnpAlarm = item.XmlToObj<VNP_ALARM_IN>();
							objList.Add(vnpAlarm);
						}
						break;

					case VNPE_DEVICE_TYPE.VNP_OTYPE_CHANNEL:
						{
							VNP_VIDEO vnpVideo = item.XmlToObj<VNP_VIDEO>();
							objList.Add(vnpVideo);

							// A VideoInfo is added for every channel and keyed by the channel uid.
							// When VIDEO_INFO is absent, its Data is left unset.
							VideoInfo vi = new VideoInfo() { VideoID = vnpVideo.uid };

							XMLHelper viXml = item.GetXmlByNames("VIDEO_INFO");
							if (viXml != null)
							{
								vi.Data = viXml.XmlToObj<VNP_VIDEO_INFO>();

								XMLHelper cXml = viXml.GetXmlByNames("CODEC_INFO");
								if (cXml != null)
								{
									vi.Data.sCodecInfo = cXml.XmlToObj<VNP_CODEC_INFO>();

									// Resolutions are appended in document order to the codec info
									// that was just parsed.
									foreach (XMLHelper rXml in cXml.GetXmlsByNames("RESOLUTION"))
									{
										vi.Data.sCodecInfo.resolutionList.Add(rXml.XmlToObj<VNP_RESOLUTION_INFO>());
									}
								}
							}

							videoInfoList.Add(vi);
						}
						break;
					case VNPE_DEVICE_TYPE.VNP_OTYPE_LAYOUT:
						{
							VNP_LAYOUT vnpLayout = item.XmlToObj<VNP_LAYOUT>();
							objList.Add(vnpLayout);
						}
						break;
					case VNPE_DEVICE_TYPE.VNP_OTYPE_SITE:
						{
							VNP_BASE_UNIT vnpSite = item.XmlToObj<VNP_BASE_UNIT>();
							objList.Add(vnpSite);
						}
						break;
					case VNPE_DEVICE_TYPE.VNP_OTYPE_SCHEDULE:
						{
							VNP_SCHEDULE vnpSchedule = item.XmlToObj<VNP_SCHEDULE>();
							objList.Add(vnpSchedule);
							foreach (XMLHelper scheduleLineXml in item.GetXmlsByNames("SCHEDULE_LINE"))
							{
								objList.Add(scheduleLineXml.XmlToObj<VNP_SCHEDULE_LINE>());
							}
						}
						break;
					case VNPE_DEVICE_TYPE.VNP_OTYPE_ALARM_OUT:
						{
							VNP_ALARM_OUT vnpAlarmOut = item.XmlToObj<VNP_ALARM_OUT>();
							objList.Add(vnpAlarmOut);
						}
						break;
					case VNPE_DEVICE_TYPE.VNP_OTYPE_NVR:
						{
							VNP_NVR vnpNVR = item.XmlToObj<VNP_NVR>();
							objList.Add(vnpNVR);

							// Up to five ADDRESS children are mapped by position to address
							// through address5, and any extra children are ignored. For example,
							// three children fill address, address2 and address3, and the other
							// two fields keep what XmlToObj gave them. CopyField cuts each value
							// to its field's length.
							List<XMLHelper> adds = item.GetXmlsByNames("ADDRESS");
							if (adds.Count >= 1) { byte[] address = ObjectByteArrayConverter.StringToByte(adds[0].GetAttribute("address")); CopyField(address, vnpNVR.address, 0, vnpNVR.address.Length); }
							if (adds.Count >= 2) { byte[] address = ObjectByteArrayConverter.StringToByte(adds[1].GetAttribute("address")); CopyField(address, vnpNVR.address2, 0, vnpNVR.address2.Length); }
							if (adds.Count >= 3) { byte[] address = ObjectByteArrayConverter.StringToByte(adds[2].GetAttribute("address")); CopyField(address, vnpNVR.address3, 0, vnpNVR.address3.Length); }
							if (adds.Count >= 4) { byte[] address = ObjectByteArrayConverter.StringToByte(adds[3].GetAttribute("address")); CopyField(address, vnpNVR.address4, 0, vnpNVR.address4.Length); }
							if (adds.Count >= 5) { byte[] address = ObjectByteArrayConverter.StringToByte(adds[4].GetAttribute("address")); CopyField(address, vnpNVR.address5, 0, vnpNVR.address5.Length); }

							List<XMLHelper> cameraActivates = item.GetXmlsByNames("ACTIVATE_CAMERA");
							if (cameraActivates.Count > 0)
							{
								// The loop is bounded by both the array length and the element
								// count. For example, 3 ACTIVATE_CAMERA elements set slots 0–2 and
								// leave the remaining slots unchanged. A non-numeric value throws
								// FormatException.
								for (int i = 0; i < vnpNVR.camera_activate.Length && i < cameraActivates.Count; i += 1)
								{
									vnpNVR.camera_activate[i] = Convert.ToUInt32(cameraActivates[i].GetAttribute("camera_activate"));
								}
							}

							// The NVR's sub-objects go into the list after the NVR itself, grouped
							// by kind in the fixed order of these loops rather than in document
							// order.
							foreach (XMLHelper deviceSPXml in item.GetXmlsByNames("DEVICE_SP"))
							{
								VNP_DEVICE_SP deviceSPInfo = deviceSPXml.XmlToObj<VNP_DEVICE_SP>();
								objList.Add(deviceSPInfo);
							}

							foreach (XMLHelper soundXml in item.GetXmlsByNames("EVENT_SOUND"))
							{
								VNP_EVENT_SOUND soundInfo = soundXml.XmlToObj<VNP_EVENT_SOUND>();
								objList.Add(soundInfo);
							}

							foreach (XMLHelper diskXml in item.GetXmlsByNames("DISK_INFO"))
							{
								VNP_DISK_INFO diskInfo = diskXml.XmlToObj<VNP_DISK_INFO>();
								objList.Add(diskInfo);
							}

							foreach (XMLHelper recordXml in item.GetXmlsByNames("RECORD_INFO"))
							{
								VNP_RECORD_INFO recordInfo = recordXml.XmlToObj<VNP_RECORD_INFO>();
								objList.Add(recordInfo);
							}

							foreach (XMLHelper networkXml in item.GetXmlsByNames("NETWORK_INFO"))
							{
								VNP_NETWORK_INFO networkInfo = networkXml.XmlToObj<VNP_NETWORK_INFO>();
								objList.Add(networkInfo);
							}

							foreach (XMLHelper ddnsXml in item.GetXmlsByNames("DDNS_INFO"))
							{
								VNP_DDNS_INFO ddnsInfo = ddnsXml.XmlToObj<VNP_DDNS_INFO>();
								objList.Add(ddnsInfo);
							}

							foreach (XMLHelper systemXml in item.GetXmlsByNames("SYSTEM_SETTING"))
							{
								VNP_SYSTEM_SETTING systemInfo = systemXml.XmlToObj<VNP_SYSTEM_SETTING>();

								// system_nic is filled as back-to-back 289-byte records: 255 bytes
								// of NIC name, 18 of MAC and 16 of IP. The second NIC therefore
								// starts at 289, with its MAC at 544 and its IP at 562. When the
								// offset passes the array end, CopyField's count turns negative
								// and nothing is copied.
								int nicOffset = 0;
								foreach (XMLHelper niChildXml in systemXml.GetXmlsByNames("NIC"))
								{
									byte[] nic = ObjectByteArrayConverter.StringToByte(niChildXml.GetAttribute("nic"));
									byte[] mac = ObjectByteArrayConverter.StringToByte(niChildXml.GetAttribute("mac"));
									byte[] ipAddr = ObjectByteArrayConverter.StringToByte(niChildXml.GetAttribute("ip_addr"));
									CopyField(nic, systemInfo.system_nic, nicOffset, 255); nicOffset += 255;
									CopyField(mac, systemInfo.system_nic, nicOffset, 18); nicOffset += 18;
									CopyField(ipAddr, systemInfo.system_nic, nicOffset, 16); nicOffset += 16;
								}

								// The offset is reset because allowed_ip is a separate array. It
								// holds 129-byte slots, so the third allowed IP starts at byte
								// 258.
								nicOffset = 0;
								foreach (XMLHelper ipXml in systemXml.GetXmlsByNames("ALLOWED_IP"))
								{
									byte[] ip = ObjectByteArrayConverter.StringToByte(ipXml.GetAttribute("allowed_ip"));
									CopyField(ip, systemInfo.allowed_ip, nicOffset, 129); nicOffset += 129;
								}

								// The struct is added only after its packed byte arrays have been
								// filled.
								objList.Add(systemInfo);
							}
							foreach (XMLHelper backupXml in item.GetXmlsByNames("BACKUP_COMMON"))
							{
								VNP_BACKUP_COMMON backupCom = backupXml.XmlToObj<VNP_BACKUP_COMMON>();
								objList.Add(backupCom);
							}
							foreach (XMLHelper scheduleBackupXml in item.GetXmlsByNames("SCHEDULE_REMOTE_BACKUP_COMMON"))
							{
								VNP_SCHEDULE_REMOTE_BACKUP_COMMON scReBackupCom = scheduleBackupXml.XmlToObj<VNP_SCHEDULE_REMOTE_BACKUP_COMMON>();
								objList.Add(scReBackupCom);
							}
							foreach (XMLHelper ntpXml in item.GetXmlsByNames("NTP"))
							{
								VNP_NTP ntp = ntpXml.XmlToObj<VNP_NTP>();
								objList.Add(ntp);
							}
						}
						break;
					case VNPE_DEVICE_TYPE.VNP_OTYPE_USER:
						{
							VNP_USER vnpUser = item.XmlToObj<VNP_USER>();
							objList.Add(vnpUser);
						}
						break;

					case VNPE_DEVICE_TYPE.VNP_OTYPE_USER_GROUP:
						{
							// A user group is read into the same VNP_USER struct as a plain user.
							VNP_USER vnpUser = item.XmlToObj<VNP_USER>();
							objList.Add(vnpUser);

							foreach (XMLHelper cameraXml in item.GetXmlsByNames("CAMERA"))
							{
								VNP_BASE_UNIT vnpCamera = cameraXml.XmlToObj<VNP_BASE_UNIT>();
								// The type is set explicitly, so each listed group camera reports
								// the camera type whatever XmlToObj read into it.
								vnpCamera.type = (byte)VNPE_DEVICE_TYPE.VNP_OTYPE_CAMERA;
								objList.Add(vnpCamera);
							}
						}
						break;
					case VNPE_DEVICE_TYPE.VNP_OTYPE_SYSTEM_ROOT:
						{
							VNP_BASE_UNIT baseInfo = item.XmlToObj<VNP_BASE_UNIT>();
							objList.Add(baseInfo);
						}
						break;
					case VNPE_DEVICE_TYPE.VNP_OTYPE_SCHEDULE_ROOT:
						{
							VNP_BASE_UNIT baseInfo = item.XmlToObj<VNP_BASE_UNIT>();
							objList.Add(baseInfo);
						}
						break;
					case VNPE_DEVICE_TYPE.VNP_OTYPE_USERGROUP_ROOT:
						{
							VNP_BASE_UNIT baseInfo = item.XmlToObj<VNP_BASE_UNIT>();
							objList.Add(baseInfo);
						}
						break;

					case VNPE_DEVICE_TYPE.VNP_OTYPE_HOLIDAY:
						{
							VNP_HOLIDAY vnpHoliday = item.XmlToObj<VNP_HOLIDAY>();
							objList.Add(vnpHoliday);
						}
						break;

					case VNPE_DEVICE_TYPE.VNP_OTYPE_NVR_DISK_INFO:
						{
							VNP_DISK_INFO diskInfo = item.XmlToObj<VNP_DISK_INFO>();
							// sub_type is copied from the first byte of disk_name, which therefore
							// needs at least one element.
							diskInfo.sub_type = diskInfo.disk_name[0];
							objList.Add(diskInfo);
						}
						break;

					case VNPE_DEVICE_TYPE.VNP_OTYPE_NVR_RECORD_INFO:
						{
							VNP_RECORD_INFO recordInfo = item.XmlToObj<VNP_RECORD_INFO>();
							objList.Add(recordInfo);
						}
						break;

					case VNPE_DEVICE_TYPE.VNP_OTYPE_NVR_NETWORK_INFO:
						{
							VNP_NETWORK_INFO networkInfo = item.XmlToObj<VNP_NETWORK_INFO>();
							objList.Add(networkInfo);
						}
						break;

					case VNPE_DEVICE_TYPE.VNP_OTYPE_NVR_DDNS_INFO:
						{
							VNP_DDNS_INFO ddnsInfo = item.XmlToObj<VNP_DDNS_INFO>();
							objList.Add(ddnsInfo);
						}
						break;

					case VNPE_DEVICE_TYPE.VNP_OTYPE_SCHEDULE_LINE:
						{
							VNP_SCHEDULE_LINE scheduleLine = item.XmlToObj<VNP_SCHEDULE_LINE>();
							objList.Add(scheduleLine);
						}
						break;

					case VNPE_DEVICE_TYPE.VNP_OTYPE_EMAIL:
						{
							VNP_EMAIL vnpEmail = item.XmlToObj<VNP_EMAIL>();
							objList.Add(vnpEmail);

							// Receivers, then CCs, then cameras are appended, and each camera is
							// followed directly by its own ALARM entries.
							foreach (XMLHelper sender in item.GetXmlsByNames("RECEIVER"))
							{
								VNP_EMAIL_RECEIVER vnpSender = sender.XmlToObj<VNP_EMAIL_RECEIVER>();
								objList.Add(vnpSender);
							}

							foreach (XMLHelper cc in item.GetXmlsByNames("CC"))
							{
								VNP_EMAIL_CC vnpCC = cc.XmlToObj<VNP_EMAIL_CC>();
								objList.Add(vnpCC);
							}

							foreach (XMLHelper camera in item.GetXmlsByNames("CAMERA"))
							{
								VNP_EMAIL_CAMERA vnpCamera = camera.XmlToObj<VNP_EMAIL_CAMERA>();
								objList.Add(vnpCamera);

								foreach (XMLHelper alarm in camera.GetXmlsByNames("ALARM"))
								{
									VNP_EMAIL_CAMERA_ALARM vnpCameraAlarm = alarm.XmlToObj<VNP_EMAIL_CAMERA_ALARM>();
									objList.Add(vnpCameraAlarm);
								}
							}
						}
						break;

					case VNPE_DEVICE_TYPE.VNP_OTYPE_BACKUP_SCHEDULE:
						{
							VNP_BACKUP_SCHEDULE vnpBackupSchedule = item.XmlToObj<VNP_BACKUP_SCHEDULE>();

							List<XMLHelper> xmlCams = item.GetXmlsByNames("CAMERA");
							// Same double bound as camera_activate: extra CAMERA elements are
							// ignored, and unused cam_uid slots keep their values. The struct is
							// added only after the uids are set.
							for (int i = 0; i < xmlCams.Count && i < vnpBackupSchedule.cam_uid.Length; i++)
							{
								vnpBackupSchedule.cam_uid[i] = Convert.ToUInt32(xmlCams[i].GetAttribute("uid"));
							}

							objList.Add(vnpBackupSchedule);
						}
						break;

					case VNPE_DEVICE_TYPE.VNP_OTYPE_CAMERA_ALARM:
						{
							VNP_BASE_UNIT baseInfo = item.XmlToObj<VNP_BASE_UNIT>();
							objList.Add(baseInfo);
						}
						break;

					case VNPE_DEVICE_TYPE.VNP_OTYPE_EMAIL_CAMERA_ALARM:
						{
							VNP_EMAIL_CAMERA_ALARM vnpEmailCameraAlarm = item.XmlToObj<VNP_EMAIL_CAMERA_ALARM>();
							objList.Add(vnpEmailCameraAlarm);
						}
						break;

					case VNPE_DEVICE_TYPE.VNP_OTYPE_EVENT_SOUND:
						{
							VNP_EVENT_SOUND vnpEventSound = item.XmlToObj<VNP_EVENT_SOUND>();
							objList.Add(vnpEventSound);
						}
						break;

					case VNPE_DEVICE_TYPE.VNP_OTYPE_EVENT_SOUND_FILE:
						{
							VNP_EVENT_SOUND_FILE vnpEventSoundFile = item.XmlToObj<VNP_EVENT_SOUND_FILE>();
							objList.Add(vnpEventSoundFile);
						}
						break;

					case VNPE_DEVICE_TYPE.VNP_OTYPE_BACKUP_REMOTE:
						{
							VNP_BACKUP_REMOTE backupReInfo = item.XmlToObj<VNP_BACKUP_REMOTE>();
							objList.Add(backupReInfo);
						}
						break;

					case VNPE_DEVICE_TYPE.VNP_OTYPE_REG_DEVICE_SP:
						{
							VNP_DEVICE_SP deviceSPInfo = item.XmlToObj<VNP_DEVICE_SP>();
							objList.Add(deviceSPInfo);
						}
						break;

					case VNPE_DEVICE_TYPE.VNP_OTYPE_REG_VENDOR:
						{
							VNP_VENDOR vendorSPInfo = item.XmlToObj<VNP_VENDOR>();
							objList.Add(vendorSPInfo);
						}
						break;

					case VNPE_DEVICE_TYPE.VNP_OTYPE_BACKUP_COMMON:
						{
							VNP_BACKUP_COMMON backupInfo = item.XmlToObj<VNP_BACKUP_COMMON>();
							objList.Add(backupInfo);
						}
						break;

					case VNPE_DEVICE_TYPE.VNP_OTYPE_SCHEDULE_REMOTE_BACKUP:
						{
							VNP_SCHEDULE_REMOTE_BACKUP scheduleReBackup = item.XmlToObj<VNP_SCHEDULE_REMOTE_BACKUP>();
							objList.Add(scheduleReBackup);
						}
						break;

					case VNPE_DEVICE_TYPE.VNP_OTYPE_SCHEDULE_REMOTE_BACKUP_LINE:
						{
							VNP_SCHEDULE_REMOTE_BACKUP_LINE scheLine = item.XmlToObj<VNP_SCHEDULE_REMOTE_BACKUP_LINE>();
							objList.Add(scheLine);
						}
						break;

					case VNPE_DEVICE_TYPE.VNP_OTYPE_SCHEDULE_REMOTE_BACKUP_ROOT:
						{
							VNP_BASE_UNIT baseInfo = item.XmlToObj<VNP_BASE_UNIT>();
							objList.Add(baseInfo);
						}
						break;

					case VNPE_DEVICE_TYPE.VNP_OTYPE_SCHEDULE_REMOTE_BACKUP_COMMON:
						{
							VNP_BASE_UNIT baseInfo = item.XmlToObj<VNP_BASE_UNIT>();
							objList.Add(baseInfo);
						}
						break;

					case (VNPE_DEVICE_TYPE.VNP_OTYPE_NTP):
						{
							VNP_NTP ntp = item.XmlToObj<VNP_NTP>();
							objList.Add(ntp);
						}
						break;
					case VNPE_DEVICE_TYPE.VNP_OTYPE_CAM_RECV_BITRATE:
						{
							VNP_CAMERA_RECV_BITRATE recvbitrate = item.XmlToObj<VNP_CAMERA_RECV_BITRATE>();
							objList.Add(recvbitrate);
						}break;

					// A NONE type is explicitly ignored, just like an unmatched type.
					case VNPE_DEVICE_TYPE.VNP_OTYPE_NONE:
						break;
				}
			}
		}

		/// <summary>
		/// Copies at most fieldLength bytes from the start of source, limited by the source length
		/// and by the space left after destinationIndex. For example, a 20-byte source into a
		/// 16-byte field copies 16 bytes. A 5-byte source copies 5 bytes and leaves bytes 5–15 of
		/// the field as they were, because no terminator or padding is written. A null argument or
		/// a negative index makes the call a no-op.
		/// </summary>
		private static void CopyField(byte[] source, byte[] destination, int destinationIndex, int fieldLength)
		{
			if (source == null || destination == null || destinationIndex < 0)
				return;
			int count = Math.Min(source.Length, Math.Min(fieldLength, destination.Length - destinationIndex));
			if (count > 0)
				Array.Copy(source, 0, destination, destinationIndex, count);
		}

		/// <summary>
		/// Both this and the next method pass straight through to the XML log parser, so the two
		/// log sources share one format.
		/// </summary>
		private void ParseNiwLogList(ref List<VNP_LOG_ITEM> logList, byte[] logStructs, int offset, int size)
		{
			ParseXmlLogList(ref logList, logStructs, offset, size);
		}

		private void ParseSolralixLogList(ref List<VNP_LOG_ITEM> logList, byte[] logStructs, int offset, int size)
		{
			ParseXmlLogList(ref logList, logStructs, offset, size);
		}

		/// <summary>
		/// Like ParseXmlList, this clears the output list first and parses a private copy of the
		/// size bytes at offset.
		/// </summary>
		private void ParseXmlLogList(ref List<VNP_LOG_ITEM> logList, byte[] logStructs, int offset, int size)
		{
			if (logList.Count > 0)
			{
				logList.Clear();
			}

			byte[] xmlByteData = new byte[size];
			Array.Copy(logStructs, offset, xmlByteData, 0, xmlByteData.Length);

			XMLHelper xml = new XMLHelper(xmlByteData, 0);

			// Only elements named LOG are read, and each becomes one VNP_LOG_ITEM in document
			// order.
			foreach (XMLHelper item in xml.GetXmlsByNames("LOG"))
			{
				VNP_LOG_ITEM logItem = item.XmlToObj<VNP_LOG_ITEM>();
				logList.Add(logItem);
			}
		}

		/// <summary>
		/// Thin wrapper that sends object-list parsing to the XML parser.
		/// </summary>
		private void ParseList(ref List<VNP_BASE_UNIT> objList, ref List<VideoInfo> videoInfoList, byte[] objStructs, int offset, int size)
		{
			ParseXmlList(ref objList, ref videoInfoList, objStructs, offset, size);
		}

		/// <summary>
		/// Reads the payload as raw structs laid end to end, not as XML.
		/// </summary>
		private void ParseLogList(ref List<VNP_LOG_ITEM> logList, byte[] logStructs, int offset, int size)
		{
			if (logList.Count > 0)
			{
				logList.Clear();
			}
			// One record is read at each stride of the marshalled struct size, starting at offset
			// + i. For example, with a 64-byte record and a size of 192, records are read at
			// offset, offset + 64 and offset + 128.
			for (int i = 0; i < size; i += Marshal.SizeOf(typeof(VNP_LOG_ITEM)))
			{
				VNP_LOG_ITEM item = (VNP_LOG_ITEM)ObjectByteArrayConverter.ByteArrayToObject(logStructs, offset + i, typeof(VNP_LOG_ITEM));
				logList.Add(item);
			}
		}

		public void RequestInternetTime(string url)
		{
			// The header's length field is the marshalled size of the VNP_INTERNET_TIME payload
			// that follows it, and the current SessionID ties the request to this session.
			VNP_CMD_HEADER vnp_cmd_header = new VNP_CMD_HEADER()
			{
				majorversion = 0x02,
				minorversion = 0x00,
				type = (byte)VNPE_COMMAND_TYPE.VNP_CMD_TYPE_IRCP,
				command = (byte)VNPE_COMMAND_ID.COMMAND_ID_SYSTEM_INTERNET_TIME,
				length = (uint)Marshal.SizeOf(typeof(VNP_INTERNET_TIME)),
				session = SessionID
			};

			VNP_INTERNET_TIME internetTime = new VNP_INTERNET_TIME();
			// Unlike CopyField, CopyTo does not truncate: a URL whose bytes are longer than
			// internetTime.url throws ArgumentException before anything is sent.
			ObjectByteArrayConverter.StringToByte(url).CopyTo(internetTime.url, 0);

			// Logged before and after BeginSend, so a "==1==" line without a matching "==2==" line
			// shows the send call did not return.
			NiwDebug.WriteLine("==1== [" + Address + ":" + Port + "]   Req.MCS : cmd = " + (VNPE_COMMAND_ID)vnp_cmd_header.command + ", seq = " + vnp_cmd_header.sequence);
			_socketConnection.BeginSend(vnp_cmd_header, internetTime);
			NiwDebug.WriteLine("==2== [" + Address + ":" + Port + "]   Req.MCS : cmd = " + (VNPE_COMMAND_ID)vnp_cmd_header.command + ", seq = " + vnp_cmd_header.sequence);
		}

	}


}
