/*
 * Turns one slice of a received byte buffer that holds XML into a flat list of typed unit objects
 * and a separate list of per-channel video details, both sorted before return. ParseXmlList copies
 * the slice out and loads it with XMLHelper. It then walks each element from GetAllXmls, reads
 * that element's numeric "type" attribute and converts it into the matching struct. Many types
 * also pull selected nested children into the same flat list, right after their parent.
 * CopyBounded is the shared helper that pours converted strings into fixed-size byte arrays
 * without writing past their ends, and the class field m_bConfigurable alters one NVR capability
 * bit.
 */
using System;
using System.Text;
using System.Net.Sockets;
using DataManMS.Enumerations;
using DataManMS.Structs;
using System.Collections.Generic;
using VNP_RESULT = System.UInt32;
using DataManMS.Utility;
using System.Linq;
using DataManMS.Diagnostics;
using System.Xml;

namespace DataManMS
{
	internal sealed partial class MasterControlSession : ControlSession
	{
		#region ParseXmlList

		/// <summary>
		/// Both lists belong to the caller and are refilled in place. offset plus size must lie
		/// inside objStructs, because the slice is copied before the try block and Array.Copy
		/// throws on an out-of-range slice.
		/// </summary>
		private void ParseXmlList(ref List<VNP_BASE_UNIT> objList, ref List<VideoInfo> videoInfoList, byte[] objStructs, int offset, int size)
		{
			// Clearing first means the lists hold only this buffer's content, and they stay empty
			// when any of the early returns below is taken.
			if (objList.Count > 0)
				objList.Clear();

			if (videoInfoList.Count > 0)
				videoInfoList.Clear();

			// xml만 담아서 넘겨주는 경우가 있어 별도의 조각 후 parse한다.
			byte[] xmlData = new byte[size];
			Array.Copy(objStructs, offset, xmlData, 0, xmlData.Length);

			XMLHelper sXmlHelper = null;
			XMLHelper childXml = null;
			try
			{
				// Errors from loading the XML or finding its root are logged and end the call with
				// both lists still empty, so the caller sees no objects rather than an exception.
				sXmlHelper = new XMLHelper(xmlData, 0);
				childXml = sXmlHelper.GetRootXml();

			}
			catch (Exception e)
			{
				String strDebug = String.Format(" DataManMs.ParseXmlList : {0}", e.Message);
				NiwDebug.WriteLine(strDebug);
				return;
			}
			// An XML body with no root also yields empty lists.
			if (childXml == null)
				return;
			String strType = childXml.GetAttribute("type");

			List<XMLHelper> listXml = sXmlHelper.GetAllXmls();
			foreach (var item in listXml)
			{
				strType = item.GetAttribute("type");
				// A missing or empty type maps to NONE and is skipped by the default case. A
				// number such as "12" is cast straight to the enum even if no member has that
				// value, and such a value also falls to default. Non-numeric text makes
				// Convert.ToInt32 throw, and that exception is not caught inside this method.
				VNPE_DEVICE_TYPE nType = strType == "" ? VNPE_DEVICE_TYPE.VNP_OTYPE_NONE : (VNPE_DEVICE_TYPE)Convert.ToInt32(strType);

				// Each case converts the element with XmlToObj<T> for its own struct type and
				// appends it. Until the final sort, the list keeps parse order, with any children
				// placed right after their parent.
				switch (nType)
				{
					// The four device kinds share the single VNP_DEVICE mapping.
					case VNPE_DEVICE_TYPE.VNP_OTYPE_DVR:
					case VNPE_DEVICE_TYPE.VNP_OTYPE_ENCODER:
					case VNPE_DEVICE_TYPE.VNP_OTYPE_IPDOME:
					case VNPE_DEVICE_TYPE.VNP_OTYPE_NIW:
						{
							VNP_DEVICE structDevice = item.XmlToObj<VNP_DEVICE>(); //Xml to obj
							objList.Add(structDevice);
						}
						break;

					case VNPE_DEVICE_TYPE.VNP_OTYPE_CAMERA:
						{
							VNP_CAMERA structCamera = item.XmlToObj<VNP_CAMERA>(); //Xml to obj
							objList.Add(structCamera);

							// A camera's ALARM children are stored as VNP_ALARM_IN entries beside
							// the camera in the flat list, not inside it.
							List<XMLHelper> listAlarmInChildXml = item.GetXmlsByNames("ALARM");
							foreach (var itemAlarm in listAlarmInChildXml)
							{
								objList.Add(itemAlarm.XmlToObj<VNP_ALARM_IN>());;
							}
						}
						break;

					case VNPE_DEVICE_TYPE.VNP_OTYPE_ALARM_IN:
						{
							VNP_ALARM_IN structAlarmIn = item.XmlToObj<VNP_ALARM_IN>(); //Xml to obj
							objList.Add(structAlarmIn);
						}
						break;

					case VNPE_DEVICE_TYPE.VNP_OTYPE_CHANNEL:
						{
							// A channel yields two results: the VNP_VIDEO in objList and a
							// VideoInfo in videoInfoList that carries the same uid. The fisheye
							// submenus are filled in before the video is added.
							VNP_VIDEO structVideo = item.XmlToObj<VNP_VIDEO>();//Xml to obj

							List<XMLHelper> listFisheyeSubmenuInChildXml = item.GetXmlsByNames("FISH_EYE_SUBMENU");
							foreach (var itemFisheye in listFisheyeSubmenuInChildXml)
							{
								structVideo.lstFishEyeSubMemu.Add(itemFisheye.XmlToObj<FISHEYE_SUBMENU>());
							}

							objList.Add(structVideo);

							// A VideoInfo is added for every channel, even one with no VIDEO_INFO
							// child, in which case its Data is left unset.
							VideoInfo sVideoInfo = new VideoInfo { VideoID = structVideo.uid };
							XMLHelper xmlHelperVideoInfo = item.GetXmlByNames("VIDEO_INFO");
							if (xmlHelperVideoInfo != null)
							{
								sVideoInfo.Data = xmlHelperVideoInfo.XmlToObj<VNP_VIDEO_INFO>();
								// CODEC_INFO is only looked for inside VIDEO_INFO, and its
								// resolution, framerate and sensor children only inside
								// CODEC_INFO, so a missing level skips everything beneath it.
								XMLHelper xmlHelperCodecInfo = xmlHelperVideoInfo.GetXmlByNames("CODEC_INFO");
								if (xmlHelperCodecInfo != null)
								{
									sVideoInfo.Data.sCodecInfo = xmlHelperCodecInfo.XmlToObj<VNP_CODEC_INFO>();
									List<XMLHelper> xmlHelperResolutionList = xmlHelperCodecInfo.GetXmlsByNames("RESOLUTION");
									foreach (var itemResolution in xmlHelperResolutionList)
									{
										sVideoInfo.Data.sCodecInfo.resolutionList.Add(itemResolution.XmlToObj<VNP_RESOLUTION_INFO>());
									}
									List<XMLHelper> framerateXmlList = xmlHelperCodecInfo.GetXmlsByNames("FRAMERATE");
									foreach (var itemFramerate in framerateXmlList)
									{
										VNP_FRAMERATE sFramerate = itemFramerate.XmlToObj<VNP_FRAMERATE>();
										// Framerate entries that come back null are skipped, and
										// only their numeric framerate value is kept in the list.
										if(sFramerate!=null)
										{
											sVideoInfo.Data.sCodecInfo.framerateList.Add(sFramerate.framerate);
										}
									}
									XMLHelper sensorResolutionXml = xmlHelperCodecInfo.GetXmlByNames("SENSOR_RESOLUTION");
									if (sensorResolutionXml !=null )
									{
										sVideoInfo.Data.sCodecInfo.sensorResolution = sensorResolutionXml.XmlToObj<VNP_SENSOR_RESOLUTION_INFO>();
									}
								}
							}

							videoInfoList.Add(sVideoInfo);
						}
						break;

					case VNPE_DEVICE_TYPE.VNP_OTYPE_LAYOUT:
						{
							VNP_LAYOUT structlayout = item.XmlToObj<VNP_LAYOUT>();//Xml to obj
							objList.Add(structlayout);
						}
						break;

					case VNPE_DEVICE_TYPE.VNP_OTYPE_SITE:
						{
							// A site carries no fields beyond the base unit.
							VNP_BASE_UNIT structSite = item.XmlToObj<VNP_BASE_UNIT>();//Xml to obj
							objList.Add(structSite);
						}
						break;
					case VNPE_DEVICE_TYPE.VNP_OTYPE_SCHEDULE:
						{
							VNP_SCHEDULE structSchedule = item.XmlToObj<VNP_SCHEDULE>();//Xml to obj
							objList.Add(structSchedule);
							// The guid bytes are decoded with Encoding.Default, the platform's
							// default code page, for this log line only.
							NiwDebug.WriteLine(String.Format("ParseXmlList : VNP_OTYPE_SCHEDULE Info => type({0}), event_type({1}), uid({2}), rev({3}) guid({4})", structSchedule.type, structSchedule.event_type, structSchedule.uid, structSchedule.revision_number, System.Text.Encoding.Default.GetString(structSchedule.guid, 0, structSchedule.guid.Length)));

							// SCHEDULE_LINE children follow their schedule in the flat list.
							List<XMLHelper> listScheduleLineInChildXml = item.GetXmlsByNames("SCHEDULE_LINE");
							foreach (var itemScheduleLine in listScheduleLineInChildXml)
							{
								objList.Add(itemScheduleLine.XmlToObj<VNP_SCHEDULE_LINE>());
							}
						}
						break;

					case VNPE_DEVICE_TYPE.VNP_OTYPE_ALARM_OUT:
						{
							VNP_ALARM_OUT structAlarmOut = item.XmlToObj<VNP_ALARM_OUT>();//Xml to obj
							objList.Add(structAlarmOut);
						}
						break;

					case VNPE_DEVICE_TYPE.VNP_OTYPE_NVR:
						{
							VNP_NVR structNVR = item.XmlToObj<VNP_NVR>();//Xml to obj
							// The 1L keeps the shift 64-bit. With an int, C# masks the shift count
							// to five bits, so 52 would act as 20 and set the wrong bit.
							if (m_bConfigurable)
							{
								structNVR.unit_cap |= (1L << 52);
							}

							// Adding before the address and camera fields are filled still works,
							// because the code below writes into the existing arrays instead of
							// replacing them.
							objList.Add(structNVR);
							// address
							List<XMLHelper> listAddressInChildXml = item.GetXmlsByNames("ADDRESS");
							// Up to five ADDRESS children fill address through address5 in
							// document order. Any beyond the fifth are ignored, and each string is
							// cut to its destination array's length.
							if (listAddressInChildXml.Count >= 1)
							{
								byte[] addressData = ObjectByteArrayConverter.StringToByte(listAddressInChildXml[0].GetAttribute("address"));
								// int.MaxValue means only the room left in the destination array
								// limits the copy.
								CopyBounded(addressData, structNVR.address, 0, int.MaxValue);
							}
							if (listAddressInChildXml.Count >= 2)
							{
								byte[] addressData = ObjectByteArrayConverter.StringToByte(listAddressInChildXml[1].GetAttribute("address"));
								CopyBounded(addressData, structNVR.address2, 0, int.MaxValue);
							}
							if (listAddressInChildXml.Count >= 3)
							{
								byte[] addressData = ObjectByteArrayConverter.StringToByte(listAddressInChildXml[2].GetAttribute("address"));
								CopyBounded(addressData, structNVR.address3, 0, int.MaxValue);
							}
							if (listAddressInChildXml.Count >= 4)
							{
								byte[] addressData = ObjectByteArrayConverter.StringToByte(listAddressInChildXml[3].GetAttribute("address"));
								CopyBounded(addressData, structNVR.address4, 0, int.MaxValue);
							}
							if (listAddressInChildXml.Count >= 5)
							{
								byte[] addressData = ObjectByteArrayConverter.StringToByte(listAddressInChildXml[4].GetAttribute("address"));
								CopyBounded(addressData, structNVR.address5, 0, int.MaxValue);
							}

							//camera_activate
							List<XMLHelper> listActivateCameraInChildXml = item.GetXmlsByNames("ACTIVATE_CAMERA");
							if (listActivateCameraInChildXml.Count > 0)
							{
								// The count is capped by the array size. For example, a 4-slot
								// array and 6 ACTIVATE_CAMERA entries write slots 0 to 3 only, and
								// slots without an entry keep whatever they held after conversion.
								int nActivateCount = Math.Min(structNVR.camera_activate.Length, listActivateCameraInChildXml.Count);
								for (int i = 0; i < nActivateCount; ++i)
								{
									structNVR.camera_activate[i] = Convert.ToUInt32(listActivateCameraInChildXml[i].GetAttribute("camera_activate"));
								}
							}

							// The NVR's nested records below are appended flat after the NVR, each
							// group in document order.
							List<XMLHelper> listDeviceSpInChildXml = item.GetXmlsByNames("DEVICE_SP");
							foreach (var itemSp in listDeviceSpInChildXml)
							{
								VNP_DEVICE_SP sStruct = itemSp.XmlToObj<VNP_DEVICE_SP>();
								objList.Add(sStruct);
							}

							List<XMLHelper> listDeviceVendorChildXml = item.GetXmlsByNames("VENDOR");
							foreach (var itemVendor in listDeviceVendorChildXml)
							{
								VNP_VENDOR sStruct = itemVendor.XmlToObj<VNP_VENDOR>();
								objList.Add(sStruct);
							}

							List<XMLHelper> listAlarmsoundInChildXml = item.GetXmlsByNames("EVENT_SOUND");
							foreach (var itemSound in listAlarmsoundInChildXml)
							{
								VNP_EVENT_SOUND sStruct = itemSound.XmlToObj<VNP_EVENT_SOUND>();
								objList.Add(sStruct);
							}

							List<XMLHelper> listDiskInfoInChildXml = item.GetXmlsByNames("DISK_INFO");
							foreach (var itemDiskInfo in listDiskInfoInChildXml)
							{
								VNP_DISK_INFO sStruct = itemDiskInfo.XmlToObj<VNP_DISK_INFO>();
								// sub_type takes the first byte of disk_name, so disk_name must
								// have at least one element or indexing throws.
								sStruct.sub_type = sStruct.disk_name[0];
								objList.Add(sStruct);
							}

							List<XMLHelper> listRecordInfoInChildXml = item.GetXmlsByNames("RECORD_INFO");
							foreach (var itemRecordInfo in listRecordInfoInChildXml)
							{
								VNP_RECORD_INFO sStruct = itemRecordInfo.XmlToObj<VNP_RECORD_INFO>();
								objList.Add(sStruct);
							}

							List<XMLHelper> listNetworkInfoInChildXml = item.GetXmlsByNames("NETWORK_INFO");
							foreach (var itemNetInfo in listNetworkInfoInChildXml)
							{
								VNP_NETWORK_INFO sStruct = itemNetInfo.XmlToObj<VNP_NETWORK_INFO>();
								objList.Add(sStruct);
							}

							List<XMLHelper> listDDNSInfoInChildXml = item.GetXmlsByNames("DDNS_INFO");
							foreach(var itemDDNSInfo in listDDNSInfoInChildXml )
							{
								VNP_DDNS_INFO sStruct = itemDDNSInfo.XmlToObj<VNP_DDNS_INFO>();
								objList.Add(sStruct);
							}

							List<XMLHelper> listSystemSettingInChildXml = item.GetXmlsByNames("SYSTEM_SETTING");
							foreach (var itemSystemSetting in listSystemSettingInChildXml)
							{
								VNP_SYSTEM_SETTING sStruct = itemSystemSetting.XmlToObj<VNP_SYSTEM_SETTING>();
								// NIC records are packed back to back into system_nic as 255 bytes
								// of name, 18 of MAC and 16 of IP, making 289 bytes each. The
								// second NIC starts at 289 and the third at 578. CopyBounded
								// truncates a record that only partly fits and skips any that
								// start past the end.
								int nOffset = 0;
								List<XMLHelper> listSystemSettingChildXml = itemSystemSetting.GetXmlsByNames("NIC");
								if( listSystemSettingChildXml.Count > 0 )
								{
									foreach( var itemChild in listSystemSettingChildXml )
									{
										byte [] nic = ObjectByteArrayConverter.StringToByte(itemChild.GetAttribute("nic") );
										byte [] mac = ObjectByteArrayConverter.StringToByte(itemChild.GetAttribute("mac"));
										byte [] ip = ObjectByteArrayConverter.StringToByte(itemChild.GetAttribute("ip_addr"));
										CopyBounded(nic, sStruct.system_nic, nOffset, 255);
										nOffset += 255;
										CopyBounded(mac, sStruct.system_nic, nOffset, 18);
										nOffset += 18;
										CopyBounded(ip, sStruct.system_nic, nOffset, 16);
										nOffset += 16;
									}
								}

								// The offset restarts for allowed_ip, which uses 129-byte slots:
								// the first entry at 0, the second at 129, the third at 258.
								nOffset = 0;
								List<XMLHelper> listAllowedIPInChildXml = itemSystemSetting.GetXmlsByNames("ALLOWED_IP");
								if( listAllowedIPInChildXml.Count > 0 )
								{
									foreach( var itemChild in listAllowedIPInChildXml )
									{
										byte[] allowedIp = ObjectByteArrayConverter.StringToByte(itemChild.GetAttribute("allowed_ip"));
										CopyBounded(allowedIp, sStruct.allowed_ip, nOffset, 129);
										nOffset += 129;
									}
								}

								// The setting is added only after both packed arrays are filled.
								objList.Add(sStruct);
							}

							List<XMLHelper> backupCommonList = item.GetXmlsByNames("BACKUP_COMMON");
							foreach( var itemChild in backupCommonList )
							{
								VNP_BACKUP_COMMON structInChild = itemChild.XmlToObj<VNP_BACKUP_COMMON>();
								objList.Add(structInChild);
							}

							List<XMLHelper> scheduleRemoteBackupCommonList = item.GetXmlsByNames("SCHEDULE_REMOTE_BACKUP_COMMON");
							foreach( var itemChild in scheduleRemoteBackupCommonList )
							{
								VNP_SCHEDULE_REMOTE_BACKUP_COMMON structInChild = itemChild.XmlToObj<VNP_SCHEDULE_REMOTE_BACKUP_COMMON>();
								objList.Add(structInChild);
							}

							List<XMLHelper> ntpList = item.GetXmlsByNames("NTP");
							foreach( var itemChild in ntpList )
							{
								VNP_NTP structInChild = itemChild.XmlToObj<VNP_NTP>();
								objList.Add(structInChild);
							}
						}
						break;

					case VNPE_DEVICE_TYPE.VNP_OTYPE_USER:
						{
							VNP_USER structUser = item.XmlToObj<VNP_USER>();
							objList.Add(structUser);
						}
						break;

					case VNPE_DEVICE_TYPE.VNP_OTYPE_USER_GROUP:
						{
							// A user group is read with the VNP_USER layout.
							VNP_USER structUser = item.XmlToObj<VNP_USER>();
							objList.Add(structUser);

							// Each CAMERA child becomes a base unit whose type is set to 67
							// whatever the XML says.
							List<XMLHelper> ScheduleInChild = item.GetXmlsByNames("CAMERA");
							foreach (var ScheduleItem in ScheduleInChild)
							{
								VNP_BASE_UNIT camStruct = ScheduleItem.XmlToObj<VNP_BASE_UNIT>();
								camStruct.type = 67;
								objList.Add(camStruct);
							}
						}
						break;

					case VNPE_DEVICE_TYPE.VNP_OTYPE_SYSTEM_ROOT:
						{
							VNP_BASE_UNIT structRoot = item.XmlToObj<VNP_BASE_UNIT>();//Xml to obj
							objList.Add(structRoot);
						}
						break;

					case VNPE_DEVICE_TYPE.VNP_OTYPE_SCHEDULE_ROOT:
						{
							VNP_BASE_UNIT structRoot = item.XmlToObj<VNP_BASE_UNIT>();//Xml to obj
							objList.Add(structRoot);
						}
						break;

					case VNPE_DEVICE_TYPE.VNP_OTYPE_USERGROUP_ROOT:
						{
							VNP_BASE_UNIT structUserGroup = item.XmlToObj<VNP_BASE_UNIT>();//Xml to obj
							objList.Add(structUserGroup);
						}
						break;
					case VNPE_DEVICE_TYPE.VNP_OTYPE_HOLIDAY:
						{
							VNP_HOLIDAY structHoliday = item.XmlToObj<VNP_HOLIDAY>();//Xml to obj
							objList.Add(structHoliday);
						}
						break;
					case VNPE_DEVICE_TYPE.VNP_OTYPE_NVR_DISK_INFO:
						{
							// An element whose root name contains "NAS" is read as VNP_NAS, and
							// any other as VNP_DISK_INFO. Both branches log the raw XML first and,
							// like the NVR's DISK_INFO children, take sub_type from disk_name[0].
							if ( item.GetRootElementName().Contains("NAS"))
							{
								NiwDebug.WriteLine(item.XmlDoc);
								VNP_NAS structNas = item.XmlToObj<VNP_NAS>();
								structNas.sub_type = structNas.disk_name[0];
								objList.Add(structNas);
							}
							else
							{
								NiwDebug.WriteLine(item.XmlDoc);
								VNP_DISK_INFO structDiskInfo = item.XmlToObj<VNP_DISK_INFO>();
								structDiskInfo.sub_type = structDiskInfo.disk_name[0];
								objList.Add(structDiskInfo);
							}
						}
						break;
					case VNPE_DEVICE_TYPE.VNP_OTYPE_NVR_RECORD_INFO:
						{
							VNP_RECORD_INFO structRecordInfo = item.XmlToObj<VNP_RECORD_INFO>();
							objList.Add(structRecordInfo);
						}
						break;
					case VNPE_DEVICE_TYPE.VNP_OTYPE_NVR_NETWORK_INFO:
						{
							VNP_NETWORK_INFO structNetworkInfo = item.XmlToObj<VNP_NETWORK_INFO>();
							objList.Add(structNetworkInfo);
						}
						break;
					case VNPE_DEVICE_TYPE.VNP_OTYPE_NVR_SSL_CONFIG:
						{
							VNP_SSL_CONFIG structSslConfig = item.XmlToObj<VNP_SSL_CONFIG>();
							objList.Add(structSslConfig);
						}
						break;
					case VNPE_DEVICE_TYPE.VNP_OTYPE_NVR_DDNS_INFO:
						{
							VNP_DDNS_INFO structDdnsInfo = item.XmlToObj<VNP_DDNS_INFO>();
							objList.Add(structDdnsInfo);
						}
						break;
					case VNPE_DEVICE_TYPE.VNP_OTYPE_SCHEDULE_LINE:
						{
							VNP_SCHEDULE_LINE structScheduleLine = item.XmlToObj<VNP_SCHEDULE_LINE>();
							objList.Add(structScheduleLine);
						}
						break;
					case VNPE_DEVICE_TYPE.VNP_OTYPE_EMAIL:
						{
							VNP_EMAIL structEmail = item.XmlToObj<VNP_EMAIL>();
							objList.Add(structEmail);

							// Before sorting, the order is the email, then its receivers, then its
							// CC entries, then each camera followed directly by that camera's
							// ALARM entries.
							List<XMLHelper> receiverXmlHelperList = item.GetXmlsByNames("RECEIVER");
							foreach (var receiverXmlHelper in receiverXmlHelperList)
							{
								objList.Add(receiverXmlHelper.XmlToObj<VNP_EMAIL_RECEIVER>());
							}

							List<XMLHelper> ccXmlHelperList = item.GetXmlsByNames("CC");
							foreach (var ccXmlHelper in ccXmlHelperList)
							{
								objList.Add(ccXmlHelper.XmlToObj<VNP_EMAIL_CC>());
							}

							List<XMLHelper> cameraXmlHelperList = item.GetXmlsByNames("CAMERA");
							foreach (var cameraXmlHelper in cameraXmlHelperList)
							{
								objList.Add(cameraXmlHelper.XmlToObj<VNP_EMAIL_CAMERA>());

								List<XMLHelper> alarmXmlHelperList = cameraXmlHelper.GetXmlsByNames("ALARM");
								foreach (var alarmXmlHelper in alarmXmlHelperList)
								{
									objList.Add(alarmXmlHelper.XmlToObj<VNP_EMAIL_CAMERA_ALARM>());
								}
							}
						}
						break;
					case VNPE_DEVICE_TYPE.VNP_OTYPE_BACKUP_SCHEDULE:
						{
							VNP_BACKUP_SCHEDULE structSchedule = item.XmlToObj<VNP_BACKUP_SCHEDULE>();
							List<XMLHelper> listXmlHelperCameraUid = item.GetXmlsByNames("CAMERA");
							// Camera uids fill cam_uid from slot 0, up to its capacity. Extra
							// CAMERA children are ignored, and a non-numeric uid makes
							// Convert.ToUInt32 throw.
							int nCameraUidCount = Math.Min(listXmlHelperCameraUid.Count, structSchedule.cam_uid.Length);
							for (int i = 0; i < nCameraUidCount; i++)
							{
								structSchedule.cam_uid[i] = Convert.ToUInt32(listXmlHelperCameraUid[i].GetAttribute("uid"));
							}
							objList.Add(structSchedule);
						}
						break;
					case VNPE_DEVICE_TYPE.VNP_OTYPE_CAMERA_ALARM:
						{
							VNP_BASE_UNIT enHoStruct = item.XmlToObj<VNP_BASE_UNIT>();
							objList.Add(enHoStruct);
						}
						break;
					case VNPE_DEVICE_TYPE.VNP_OTYPE_EMAIL_CAMERA_ALARM:
						{
							VNP_EMAIL_CAMERA_ALARM structEmailCameraAlarm = item.XmlToObj<VNP_EMAIL_CAMERA_ALARM>();
							objList.Add(structEmailCameraAlarm);
						}
						break;
					case VNPE_DEVICE_TYPE.VNP_OTYPE_EVENT_SOUND:
						{
							VNP_EVENT_SOUND structEventSound = item.XmlToObj<VNP_EVENT_SOUND>();
							objList.Add(structEventSound);
						}
						break;
					case VNPE_DEVICE_TYPE.VNP_OTYPE_EVENT_SOUND_FILE:
						{
							VNP_EVENT_SOUND_FILE structSoundFile = item.XmlToObj<VNP_EVENT_SOUND_FILE>();
							objList.Add(structSoundFile);
						}
						break;
					case VNPE_DEVICE_TYPE.VNP_OTYPE_BACKUP_REMOTE:
						{
							VNP_BACKUP_REMOTE structBackup = item.XmlToObj<VNP_BACKUP_REMOTE>();//Xml to obj
							objList.Add(structBackup);
						}
						break;
					case VNPE_DEVICE_TYPE.VNP_OTYPE_REG_DEVICE_SP:
						{
							VNP_DEVICE_SP structStruct = item.XmlToObj<VNP_DEVICE_SP>();//Xml to obj
							objList.Add(structStruct);
						}
						break;
					case VNPE_DEVICE_TYPE.VNP_OTYPE_REG_VENDOR:
						{
							VNP_VENDOR structStruct = item.XmlToObj<VNP_VENDOR>();//Xml to obj
							objList.Add(structStruct);
						}
						break;
					case VNPE_DEVICE_TYPE.VNP_OTYPE_BACKUP_COMMON:
						{
							VNP_BACKUP_COMMON structBackupCommon = item.XmlToObj<VNP_BACKUP_COMMON>();
							objList.Add(structBackupCommon);
						}
						break;
					case VNPE_DEVICE_TYPE.VNP_OTYPE_SCHEDULE_REMOTE_BACKUP:
						{
							VNP_SCHEDULE_REMOTE_BACKUP structScheduleRemoteBackup = item.XmlToObj<VNP_SCHEDULE_REMOTE_BACKUP>();
							objList.Add(structScheduleRemoteBackup);
						}
						break;
					case VNPE_DEVICE_TYPE.VNP_OTYPE_SCHEDULE_REMOTE_BACKUP_LINE:
						{
							VNP_SCHEDULE_REMOTE_BACKUP_LINE structlineScheduleBackupLine = item.XmlToObj<VNP_SCHEDULE_REMOTE_BACKUP_LINE>();
							objList.Add(structlineScheduleBackupLine);
						}
						break;
					case VNPE_DEVICE_TYPE.VNP_OTYPE_SCHEDULE_REMOTE_BACKUP_ROOT:
						{
							VNP_BASE_UNIT structBackupSchedule = item.XmlToObj<VNP_BASE_UNIT>();
							objList.Add(structBackupSchedule);

						}
						break;
					case VNPE_DEVICE_TYPE.VNP_OTYPE_SCHEDULE_REMOTE_BACKUP_COMMON:
						{
							VNP_BASE_UNIT structBackupScheduleCommon = item.XmlToObj<VNP_BASE_UNIT>();
							objList.Add(structBackupScheduleCommon);
						}
						break;
					case VNPE_DEVICE_TYPE.VNP_OTYPE_NTP:
						{
							VNP_NTP structNTP = item.XmlToObj<VNP_NTP>();
							objList.Add(structNTP);
						}
						break;
					case VNPE_DEVICE_TYPE.VNP_OTYPE_CAM_RECV_BITRATE:
						{
							VNP_CAMERA_RECV_BITRATE structInfo = item.XmlToObj<VNP_CAMERA_RECV_BITRATE>();
							objList.Add(structInfo);
						}
						break;
					case VNPE_DEVICE_TYPE.VNP_OTYPE_CAM_REC_EXP_HOUR:
						{
							// This type is built by hand from three attributes, not by XmlToObj.
							// Note that the XML attribute "hour" feeds rec_exp_hour.
							VNP_CAMERA_EXP_HOUR structCamExpHour = new VNP_CAMERA_EXP_HOUR();
							structCamExpHour.uid = ObjectByteArrayConverter.ToUInt32(item.GetAttribute("uid"));
							structCamExpHour.type = ObjectByteArrayConverter.ToByte(item.GetAttribute("type"));
							structCamExpHour.rec_exp_hour = ObjectByteArrayConverter.ToUInt32(item.GetAttribute("hour"));
							objList.Add(structCamExpHour);
						}
						break;
					case VNPE_DEVICE_TYPE.VNP_OTYPE_ARCHIVING_SCHEDULE:
						{
							// After XmlToObj, uid, name, description and overwrite_flag are read
							// again directly from the attributes. overwrite_flag is true only when
							// the value parses to exactly 1.
							VNP_ARCHIVING_SCHEDULE structArchivingSchedule = item.XmlToObj<VNP_ARCHIVING_SCHEDULE>();
							structArchivingSchedule.uid = ObjectByteArrayConverter.ToUInt32(item.GetAttribute("uid"));
							structArchivingSchedule.name = ObjectByteArrayConverter.StringToByte(item.GetAttribute("name"));
							structArchivingSchedule.description = ObjectByteArrayConverter.StringToByte(item.GetAttribute("description"));
							structArchivingSchedule.overwrite_flag = ObjectByteArrayConverter.ToInt32(item.GetAttribute("overwrite_flag")) == 1;
							List<XMLHelper> listScheduleTask = item.GetXmlsByNames("ARCHIVING_TASK");
							foreach (var childSchedule in listScheduleTask)
							{
								// Each task is converted and then has its fields set explicitly
								// from attributes. target_disk stays a string while name and
								// description become bytes, and the tasks are kept inside the
								// schedule rather than in objList.
								VNP_ARCHIVING_TASK structScheduleTask = childSchedule.XmlToObj<VNP_ARCHIVING_TASK>();
								structScheduleTask.uid = ObjectByteArrayConverter.ToUInt32(childSchedule.GetAttribute("uid"));
								structScheduleTask.name = ObjectByteArrayConverter.StringToByte(childSchedule.GetAttribute("name"));
								structScheduleTask.description = ObjectByteArrayConverter.StringToByte(childSchedule.GetAttribute("description"));
								structScheduleTask.parent_l_uid = ObjectByteArrayConverter.ToUInt32(childSchedule.GetAttribute("parent_l_uid"));
								structScheduleTask.target_disk = childSchedule.GetAttribute("target_disk").ToString();
								structScheduleTask.archiving_type = ObjectByteArrayConverter.ToInt32(childSchedule.GetAttribute("archiving_type"));
								structScheduleTask.period = ObjectByteArrayConverter.ToInt32(childSchedule.GetAttribute("period"));
								structScheduleTask.priority = ObjectByteArrayConverter.ToInt32(childSchedule.GetAttribute("priority"));
								structScheduleTask.encrypt_enable = ObjectByteArrayConverter.ToUInt32(childSchedule.GetAttribute("encrypt_enable"));
								structArchivingSchedule.m_lstArchivingTask.Add(structScheduleTask);
							}

							List<XMLHelper> listArchivingCameraUid = item.GetXmlsByNames("ARCHIVING_CAMERA_UID");
							foreach (var childSchedule in listArchivingCameraUid)
							{
								// Camera uids that parse to 0 are dropped, and the attribute is
								// parsed again when the uid is stored.
								if( ObjectByteArrayConverter.ToUInt32(childSchedule.GetAttribute("camera_uid")) > 0 )
								{
									structArchivingSchedule.m_lstArchivingCameraUID.Add(ObjectByteArrayConverter.ToUInt32(childSchedule.GetAttribute("camera_uid")));
								}
							}

							objList.Add(structArchivingSchedule);
						}
						break;
					// NONE and any unmatched type are skipped with nothing added.
					case VNPE_DEVICE_TYPE.VNP_OTYPE_NONE:
					default:
						{
						}
						break;

				}
			}

			// Both sorts use the element types' own ordering. List.Sort is not stable, so entries
			// that compare equal may lose the parent-then-children order built above.
			objList.Sort();
			videoInfoList.Sort();
		}

		/// <summary>
		/// Copies from the start of source into destination at destinationIndex, taking the
		/// smallest of the source length, maxLength and the room left. A null array or an index
		/// outside the destination makes it do nothing. Destination bytes past the copied run keep
		/// their previous content.
		/// </summary>
		private static void CopyBounded(byte[] source, byte[] destination, int destinationIndex, int maxLength)
		{
			if (source == null || destination == null || destinationIndex < 0 || destinationIndex >= destination.Length)
				return;
			// Example: destination length 300, index 289, source 20 bytes, maxLength 255 gives
			// Min(Min(20, 255), 11) = 11, so only 11 bytes are copied.
			int length = Math.Min(Math.Min(source.Length, maxLength), destination.Length - destinationIndex);
			if (length > 0)
				Array.Copy(source, 0, destination, destinationIndex, length);
		}
		#endregion
	}
}
