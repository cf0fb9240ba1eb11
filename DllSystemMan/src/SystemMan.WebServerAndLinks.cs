/*
 * Keeps a camera's per-purpose video profile slots pointing at usable profiles, keeps the
 * CGI_webserver service's Apache Listen port in step with the HttpPort setting, and stops, starts
 * or kills Windows services and processes by name. CheckWebServerHTTPPort reads the port through
 * GetHTTPPort and, on a mismatch, rewrites it with SetHTTPPort before restarting the service
 * through StopWin32Service and StartWin32Service. StopWin32Service falls back to KillWin32Process
 * when stopping fails. MediaAgentCenter indexes media agents both by agent MID and by camera UUID,
 * guarding both indexes with the lock on the MID dictionary, while MediaToken holds one media
 * request together with its callback. ISystemInput and IViewInputSink forward every call to the
 * BaseMan they were built with.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Diagnostics;
using System.ComponentModel;
using System.Security.Principal;
using System.IO;

using System.ServiceProcess;
using System.Management;

using Microsoft.Win32;

using System.Threading;

using LogLib;
using DataCenterLib;

using CommonLib;
using CommonLib.Channels;
using CommonLib.Control;


using System.Text.RegularExpressions;
using System.Collections.Concurrent;
namespace DllSystemMan
{
	public partial class SystemMan : CommonLib.IManager.BaseMan						// 시스템 관리자
	{
		// 채널이 IStreamingServer 인지 판단.
		private bool IsRecordingServer( CommonLib.BaseUnit channel )
		{
			// The && short-circuit means the cast to Recorder only runs for a non-null channel of
			// type ST_CHANNEL; a null channel or any other channel type returns false without a
			// cast.
			if( channel != null &&
				channel.ChannelType == CommonLib.BaseUnit.CHANNEL_TYPE.ST_CHANNEL &&
				( ( Recorder )channel ).RecorderType == RECORDER_TYPE.IStreamingServer )
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// 카메라의 기본 실시간 비디오 프로파일을 설정한다.
		/// </summary>
		/// <param name="cameraChannel"></param>
		/// <param name="bChanged"></param>
		private void SetDefaultVideoProfile( ref CameraEx cameraChannel, out bool bChanged )	
		{
			// Repairs four entries of m_lstProfile (high, low, recording and motion) when they are
			// missing, zero, absent from GetAllVideoProfileInfos or flagged
			// CAPABILITY_CHANNEL_DISABLE. bChanged is set whenever an entry is written, even if
			// the new number equals the old one. The camera is edited in place through its
			// m_lstProfile, and the ref parameter itself is never reassigned.
			bChanged = false;

			// 지원하는 프로파일 정보가 없을 경우
			if( cameraChannel.GetProfileCount( ) == 0 )									
			{
				bChanged = false;
			}

			List<VideoProfileInfo> arlstVideo = cameraChannel.GetAllVideoProfileInfos( );
			// When the camera lists no video profiles, nothing below runs, so m_lstProfile is left
			// untouched and bChanged stays false.
			if( arlstVideo.Count > 0 )
			{
				// 최고화질 기본프로파일이 정의되어 있지 않거나, 최고화질 프로파일 인덱스가 0 일 경우
				if( cameraChannel.m_lstProfile.ContainsKey( PROFILE_TYPE.PRO_HIGH_PROFILE ) == false ||	
					cameraChannel.m_lstProfile[ PROFILE_TYPE.PRO_HIGH_PROFILE ] == 0 )						
				{
					// The high slot is chosen in this order: first, the first enabled profile
					// whose codec is VIDEO_JPEG_MPEG4 or VIDEO_MPEG4; then the profile
					// GetActivateVideoProfileInfo returns; then profile 1. Example: profiles 1
					// (another codec, enabled), 2 (MPEG4, disabled) and 3 (JPEG/MPEG4, enabled)
					// give 3.
					bChanged = true;

					// 0 marks "no match found" for the test after the search loop.
					uint unProfileIndex = 0;

					// JPEG/MPEG4 또는 MPEG4 코덱 프로파일 검색
					foreach( VideoProfileInfo VideoInfo in arlstVideo )
					{
						// 비활성화된 프로파일은 검사에서 제외
						if( ( VideoInfo.Capability & VideoProfileInfo.VIDEO_CAPABILITY.CAPABILITY_CHANNEL_DISABLE ) != VideoProfileInfo.VIDEO_CAPABILITY.CAPABILITY_CHANNEL_DISABLE )
						{
							if( VideoInfo.m_nVideoCodec == CODEC_TYPE.VIDEO_JPEG_MPEG4 || VideoInfo.m_nVideoCodec == CODEC_TYPE.VIDEO_MPEG4 )
							{	
								unProfileIndex = VideoInfo.m_nProfile;
								// break keeps the first match in list order rather than the last.
								break;
							}
						}
					}

					if( unProfileIndex != 0 )
					{
						// 프로파일이 존쟇할 경우 프로파일 업데이트
						if( cameraChannel.m_lstProfile.ContainsKey( PROFILE_TYPE.PRO_HIGH_PROFILE ) == true )		
						{							
							cameraChannel.m_lstProfile[ PROFILE_TYPE.PRO_HIGH_PROFILE ] = ( ushort )unProfileIndex;
						}
						// 프로파일이 존재하지 않을 경우 프로파일 추가
						else
						{																							
							cameraChannel.m_lstProfile.Add( PROFILE_TYPE.PRO_HIGH_PROFILE, ( ushort )unProfileIndex );
						}
					}
					else
					{
						// 프로파일이 만들어진 것
					    VideoProfileInfo VideoInfo = cameraChannel.GetActivateVideoProfileInfo( );
						
						// This step is reached only when no enabled MPEG4-family profile exists;
						// the active profile's number then becomes the high slot.
						if(VideoInfo != null )
						{
							// 프로파일이 존쟇할 경우 프로파일 업데이트
							if( cameraChannel.m_lstProfile.ContainsKey( PROFILE_TYPE.PRO_HIGH_PROFILE ) == true )	
							{
								cameraChannel.m_lstProfile[ PROFILE_TYPE.PRO_HIGH_PROFILE ] = ( ushort )VideoInfo.m_nProfile;
							}
							// 프로파일이 존재하지 않을 경우 프로파일 추가
							else				
							{																							
								cameraChannel.m_lstProfile.Add( PROFILE_TYPE.PRO_HIGH_PROFILE, ( ushort )VideoInfo.m_nProfile );
							}
						}
						else
						{
							// 프로파일이 존재할 경우 기본 프로파일(1) 설정
							if( cameraChannel.m_lstProfile.ContainsKey( PROFILE_TYPE.PRO_HIGH_PROFILE ) == true)	
							{
								// This is the last resort when neither a codec match nor an active
								// profile is found: profile 1 is stored without checking that it
								// is listed or enabled.
								cameraChannel.m_lstProfile[ PROFILE_TYPE.PRO_HIGH_PROFILE ] = ( ushort )1;
							}
							// 프로파일이 존재하지 않을 경우 기본 프로파일(1) 설정
							else			
							{
								cameraChannel.m_lstProfile.Add( PROFILE_TYPE.PRO_HIGH_PROFILE, ( ushort )1 );
							}
						}
					}
				}
				else
				{
					// A nonzero high entry is kept as long as it still names a listed, enabled
					// profile; otherwise the same three-step selection as above runs again.
					int nHighProfile = cameraChannel.m_lstProfile[ PROFILE_TYPE.PRO_HIGH_PROFILE ];

					// Find returns null when no listed profile has that number, for example an
					// entry of 5 on a camera that now lists only profiles 1 to 4.
					VideoProfileInfo VideoInfo = arlstVideo.Find( ( VideoProfileInfo video ) => { return video.m_nProfile == nHighProfile; } );

					// 프로파일이 존재하지 않거나, 기본 프로파일이 비활성화 상태일 경우
					if( VideoInfo == null || ( VideoInfo.Capability & VideoProfileInfo.VIDEO_CAPABILITY.CAPABILITY_CHANNEL_DISABLE ) == VideoProfileInfo.VIDEO_CAPABILITY.CAPABILITY_CHANNEL_DISABLE )				
					{
						bChanged = true;

						uint unProfileIndex = 0;
						// JPEG/MPEG4 또는 MPEG4 코덱 프로파일 검색
						foreach( VideoProfileInfo VideoInfoEx in arlstVideo )		
						{							
							// 비활성화된 프로파일은 검사에서 제외
							if( ( VideoInfoEx.Capability & VideoProfileInfo.VIDEO_CAPABILITY.CAPABILITY_CHANNEL_DISABLE ) != VideoProfileInfo.VIDEO_CAPABILITY.CAPABILITY_CHANNEL_DISABLE )					
							{
								if( VideoInfoEx.m_nVideoCodec == CODEC_TYPE.VIDEO_JPEG_MPEG4 || VideoInfoEx.m_nVideoCodec == CODEC_TYPE.VIDEO_MPEG4 )
								{	
									unProfileIndex = VideoInfoEx.m_nProfile;
									break;
								}
							}
						}

						if( unProfileIndex != 0 )
						{
							// 프로파일이 존쟇할 경우 프로파일 업데이트
							if( cameraChannel.m_lstProfile.ContainsKey( PROFILE_TYPE.PRO_HIGH_PROFILE ) == true )
							{
								cameraChannel.m_lstProfile[ PROFILE_TYPE.PRO_HIGH_PROFILE ] = ( ushort )unProfileIndex;
							}
							// 프로파일이 존재하지 않을 경우 프로파일 추가
							else
							{																		
								cameraChannel.m_lstProfile.Add( PROFILE_TYPE.PRO_HIGH_PROFILE, ( ushort )unProfileIndex );
							}
						}
						else
						{
							// 프로파일이 만들어진 것
						    VideoProfileInfo VideoInfoEx = cameraChannel.GetActivateVideoProfileInfo( );

							if( VideoInfoEx != null )
							{
								// 프로파일이 존쟇할 경우 프로파일 업데이트
								if( cameraChannel.m_lstProfile.ContainsKey( PROFILE_TYPE.PRO_HIGH_PROFILE ) == true )	
								{
									cameraChannel.m_lstProfile[ PROFILE_TYPE.PRO_HIGH_PROFILE ] = ( ushort )VideoInfoEx.m_nProfile;		
								}
								// 프로파일이 존재하지 않을 경우 프로파일 추가
								else							
								{																		
									cameraChannel.m_lstProfile.Add( PROFILE_TYPE.PRO_HIGH_PROFILE, ( ushort )VideoInfoEx.m_nProfile );
								}
							}
							else
							{
								// 프로파일이 존재할 경우 기본 프로파일(1) 설정
								if( cameraChannel.m_lstProfile.ContainsKey( PROFILE_TYPE.PRO_HIGH_PROFILE ) == true)	
								{
									cameraChannel.m_lstProfile[ PROFILE_TYPE.PRO_HIGH_PROFILE ] = ( ushort )1;			
								}
								// 프로파일이 존재하지 않을 경우 기본 프로파일(1) 설정
								else			
								{
									cameraChannel.m_lstProfile.Add( PROFILE_TYPE.PRO_HIGH_PROFILE, ( ushort )1 );		
								}
							}
						}
					}
				}
								
				// 중간화질 기본프로파일이 정의되어 있지 않거나, 중간화질 프로파일 인덱스가 0 일 경우
				if( cameraChannel.m_lstProfile.ContainsKey( PROFILE_TYPE.PRO_LOW_PROFILE) == false || 
					cameraChannel.m_lstProfile[ PROFILE_TYPE.PRO_LOW_PROFILE] == 0 )						
				{
					// The low slot has no codec search: a missing or zero entry is simply set to
					// profile 1.
					bChanged = true;
					// 프로파일이 존쟇하지 않을 경우
					if( cameraChannel.m_lstProfile.ContainsKey( PROFILE_TYPE.PRO_LOW_PROFILE) == false )	
					{
						// 프로파일 디폴트 설정
						cameraChannel.m_lstProfile.Add( PROFILE_TYPE.PRO_LOW_PROFILE, ( ushort )1 );
					}
					// 프로파일이 존쟇하나 Index 가 0 일 경우
					else					
					{																			
						// 프로파일 디폴트 설정
						cameraChannel.m_lstProfile[ PROFILE_TYPE.PRO_LOW_PROFILE] = ( ushort )1;	
					}
				}
				else
				{
					// 중간화질 프로파일이 있을 경우

					int nProfile = cameraChannel.m_lstProfile[PROFILE_TYPE.PRO_LOW_PROFILE ];

					// A nonzero low entry that is unlisted or disabled is also reset to 1; a valid
					// entry is left as it is and does not touch bChanged.
					VideoProfileInfo VideoInfo = arlstVideo.Find( ( VideoProfileInfo video ) => { return video.m_nProfile == nProfile; }  );

					// 중간화질의 프로파일이 존재하지 않을 경우, 중간화질 프로파일이 비활성화 상태일 경우
					if( VideoInfo == null || (VideoInfo.Capability & VideoProfileInfo.VIDEO_CAPABILITY.CAPABILITY_CHANNEL_DISABLE ) == VideoProfileInfo.VIDEO_CAPABILITY.CAPABILITY_CHANNEL_DISABLE ) 
					{
						bChanged = true;
						// 프로파일이 존재하지 않을 경우
						if( cameraChannel.m_lstProfile.ContainsKey( PROFILE_TYPE.PRO_LOW_PROFILE) == false ) 
						{
							// 프로파일 디폴트 설정
							cameraChannel.m_lstProfile.Add( PROFILE_TYPE.PRO_LOW_PROFILE, ( ushort )1 );
						}
						// 프로파일이 존재할 경우
						else					
						{																			
							// 프로파일 디폴트 설정
							cameraChannel.m_lstProfile[ PROFILE_TYPE.PRO_LOW_PROFILE] = ( ushort )1;	
						}
					}
				}

				// 녹화화질 프로파일이 정의되어 있지 않거나, 인덱스가 0 일 경우
				if( cameraChannel.m_lstProfile.ContainsKey( PROFILE_TYPE.PRO_REC_PROFILE) == false || 
					cameraChannel.m_lstProfile[ PROFILE_TYPE.PRO_REC_PROFILE] == 0 )						
				{
					// The recording slot prefers the first enabled profile carrying
					// CAPABILITY_FULLHD3 and otherwise falls back to 1; unlike the high slot, it
					// has no active-profile step.
					bChanged = true;
					uint unRecordProfileIndex = 0;
					// 녹화 프로파일 검색
					foreach( VideoProfileInfo VideoInfo in arlstVideo )							
					{
						// 비활성화된 프로파일은 검사에서 제외
						if( ( VideoInfo.Capability & VideoProfileInfo.VIDEO_CAPABILITY.CAPABILITY_CHANNEL_DISABLE ) != VideoProfileInfo.VIDEO_CAPABILITY.CAPABILITY_CHANNEL_DISABLE )					
						{
							// FULLHD3 지원 프로파일
							if( ( VideoInfo.Capability  & VideoProfileInfo.VIDEO_CAPABILITY.CAPABILITY_FULLHD3 ) ==  VideoProfileInfo.VIDEO_CAPABILITY.CAPABILITY_FULLHD3 )
							{	
								unRecordProfileIndex = VideoInfo.m_nProfile;
								break;
							}
						}
					}

					if( unRecordProfileIndex != 0 )
					{
						// 프로파일이 존쟇할 경우 프로파일 업데이트
						if( cameraChannel.m_lstProfile.ContainsKey( PROFILE_TYPE.PRO_REC_PROFILE) == true ) 
						{
							cameraChannel.m_lstProfile[ PROFILE_TYPE.PRO_REC_PROFILE] = ( ushort )unRecordProfileIndex;
						}
						// 프로파일이 존재하지 않을 경우 프로파일 추가
						else
						{																				
							cameraChannel.m_lstProfile.Add( PROFILE_TYPE.PRO_REC_PROFILE, ( ushort )unRecordProfileIndex );
						}
					}
					else
					{
						if(cameraChannel.m_lstProfile.ContainsKey( PROFILE_TYPE.PRO_REC_PROFILE) == true ) 
						{
							cameraChannel.m_lstProfile[ PROFILE_TYPE.PRO_REC_PROFILE] = ( ushort )1;
						}
						// 프로파일이 존재하지 않을 경우 프로파일 추가
						else
						{																				
							cameraChannel.m_lstProfile.Add( PROFILE_TYPE.PRO_REC_PROFILE, ( ushort )1 );
						}
					}
				}
				else
				{
					// The same validity test as for the other slots applies: a nonzero recording
					// entry that is listed and enabled survives unchanged.
					int nRecProfile = cameraChannel.m_lstProfile[ PROFILE_TYPE.PRO_REC_PROFILE ];

					VideoProfileInfo VideoInfo = arlstVideo.Find( (VideoProfileInfo video ) => { return video.m_nProfile == nRecProfile; });

					// 녹화화질의 프로파일이 존재하지 않거나, 녹화화질 프로파일이 비활성화 상태일 경우
					if( VideoInfo == null || ( VideoInfo.Capability & VideoProfileInfo.VIDEO_CAPABILITY.CAPABILITY_CHANNEL_DISABLE ) == VideoProfileInfo.VIDEO_CAPABILITY.CAPABILITY_CHANNEL_DISABLE )				
					{
						bChanged = true;

						uint unRecordProfileIndex = 0;
						// 녹화 프로파일 검색
						foreach( VideoProfileInfo VideoInfoEx in arlstVideo )						
						{
							// 비활성화된 프로파일은 검사에서 제외
							if( ( VideoInfoEx.Capability & VideoProfileInfo.VIDEO_CAPABILITY.CAPABILITY_CHANNEL_DISABLE ) != VideoProfileInfo.VIDEO_CAPABILITY.CAPABILITY_CHANNEL_DISABLE )					
							{
								// FULLHD3 지원 프로파일
								if( ( VideoInfoEx.Capability  & VideoProfileInfo.VIDEO_CAPABILITY.CAPABILITY_FULLHD3 ) ==  VideoProfileInfo.VIDEO_CAPABILITY.CAPABILITY_FULLHD3 )
								{	
									unRecordProfileIndex = VideoInfoEx.m_nProfile;
									break;
								}
							}
						}

						if( unRecordProfileIndex != 0 )
						{
							// 프로파일이 존쟇할 경우 프로파일 업데이트
							if( cameraChannel.m_lstProfile.ContainsKey( PROFILE_TYPE.PRO_REC_PROFILE) == true ) 
							{
								cameraChannel.m_lstProfile[ PROFILE_TYPE.PRO_REC_PROFILE] = ( ushort )unRecordProfileIndex;
							}
							// 프로파일이 존재하지 않을 경우 프로파일 추가
							else
							{																				
								cameraChannel.m_lstProfile.Add( PROFILE_TYPE.PRO_REC_PROFILE, ( ushort )unRecordProfileIndex );
							}
						}
						else
						{
							if(cameraChannel.m_lstProfile.ContainsKey( PROFILE_TYPE.PRO_REC_PROFILE) == true ) 
							{
								cameraChannel.m_lstProfile[ PROFILE_TYPE.PRO_REC_PROFILE] = ( ushort )1;
							}
							// 프로파일이 존재하지 않을 경우 프로파일 추가
							else
							{																				
								cameraChannel.m_lstProfile.Add( PROFILE_TYPE.PRO_REC_PROFILE, ( ushort )1 );
							}
						}
					}
				}

				// 모션프로파일이 없거나, 인덱스가 0 일 경우 모션 프로파일을 마지막 프로파일로 설정
				if( cameraChannel.m_lstProfile.ContainsKey( PROFILE_TYPE.PRO_MOTION_PROFILE) == false || 
					cameraChannel.m_lstProfile[ PROFILE_TYPE.PRO_MOTION_PROFILE] == 0 )						
				{
					// When the motion slot is missing or zero, it takes GetLastProfileIndex
					// instead of 1.
					bChanged = true;
					// 프로파일이 존재하지 않을 경우
					if( cameraChannel.m_lstProfile.ContainsKey( PROFILE_TYPE.PRO_MOTION_PROFILE) == false ) 
					{
						// 마지막 프로파일 인덱스 설정
						cameraChannel.m_lstProfile.Add( PROFILE_TYPE.PRO_MOTION_PROFILE, ( ushort )cameraChannel.GetLastProfileIndex( ) );
					}
					// 프로파일이 존재하나 Index 가 0 일 경우
					else					
					{																				
						// 마지막 프로파일 인덱스 설정
						cameraChannel.m_lstProfile[ PROFILE_TYPE.PRO_MOTION_PROFILE] = ( ushort )cameraChannel.GetLastProfileIndex( );	
					}
				}
				else
				{
					// 모션 프로파일이 있을 경우
					int nProfile = cameraChannel.m_lstProfile[ PROFILE_TYPE.PRO_MOTION_PROFILE ];

					// A motion entry that is unlisted or disabled is also replaced by
					// GetLastProfileIndex.
					VideoProfileInfo VideoInfo = arlstVideo.Find( ( VideoProfileInfo video ) => { return video.m_nProfile == nProfile; } );

					// 모션 프로파일이 존재하지 않을 경우, 모션 프로파일이 비활성화 상태일 경우
					if( VideoInfo == null || (VideoInfo.Capability & VideoProfileInfo.VIDEO_CAPABILITY.CAPABILITY_CHANNEL_DISABLE ) == VideoProfileInfo.VIDEO_CAPABILITY.CAPABILITY_CHANNEL_DISABLE ) 
					{
						bChanged = true;

						// 프로파일이 존재하지 않을 경우
						if( cameraChannel.m_lstProfile.ContainsKey( PROFILE_TYPE.PRO_MOTION_PROFILE) == false ) 
						{
							// 마지막 프로파일 인덱스 설정
							cameraChannel.m_lstProfile.Add( PROFILE_TYPE.PRO_MOTION_PROFILE, ( ushort )cameraChannel.GetLastProfileIndex( ) );		
						}
						// 프로파일이 존재할 경우
						else					
						{																				
							// 마지막 프로파일 인덱스 설정
							cameraChannel.m_lstProfile[ PROFILE_TYPE.PRO_MOTION_PROFILE] = ( ushort )cameraChannel.GetLastProfileIndex( );	
						}
					}
				}
			}
			
			return;
		}

		/// <summary>
		/// Compares the Listen port in the CGI_webserver Apache config with the HttpPort setting
		/// (default 4512). On a mismatch, or when bForceRestart is set, it rewrites the config and
		/// restarts the service so the service binds the configured port.
		/// </summary>
		private void CheckWebServerHTTPPort( bool bForceRestart )
		{
			string ApachConf = "CGI_webserver.conf";
			
			// GetHTTPPort returns -1 when the file cannot be read or parsed, which differs from
			// any positive configured port and so also leads to a rewrite and restart.
			int nApachePort = GetHTTPPort( ApachConf );

			int nConfigPort = SystemConfig.GetValue( "HttpPort", 4512 );

			// Example: Apache listening on 8080 with HttpPort 4512 logs the mismatch, writes
			// Listen 4512, then stops and starts the service.
			if( bForceRestart || nApachePort != nConfigPort )
			{
				LogManager.OutputDebugString(1, this, string.Format("[INFO] HttpPort config({0}) != Apache config({1}) ForceRestart({2})", nConfigPort, nApachePort, bForceRestart));
				// The file is rewritten before the restart so the service reads the new port when
				// it starts; the results of SetHTTPPort, StopWin32Service and StartWin32Service
				// are not checked here.
				SetHTTPPort( nConfigPort, ApachConf );
				StopWin32Service( "CGI_webserver" );
				StartWin32Service( "CGI_webserver" );
			}
			else
			{
				LogManager.OutputDebugString(1, this, string.Format("[INFO] HttpPort config == Apache config : {0} ForceRestart({1})", nConfigPort, bForceRestart ) );
			}
		}

		public static int GetHTTPPort( string ConfName )
		{
			// Builds the path as ServerRoot, taken from GetApachPath, followed by \conf\ and
			// ConfName.
			return GetHTTPPortFile( GetApachPath()+"\\conf\\" + ConfName );
		}

		private static int GetHTTPPortFile( string path )
		{
			try
			{
				string conf = File.ReadAllText( path );
				// The pattern only matches a Listen directive that follows a CRLF, and it takes
				// only the digits right after it, so a Listen on the file's first line or in a
				// file with LF-only line ends is not found. Example: text containing CRLF then
				// "Listen 8080" yields that match, which the Replace below turns into " 8080";
				// this parses to 8080.
				string resolut = System.Text.RegularExpressions.Regex.Match( conf, "\\r\\nListen \\d*" ).Value;

				resolut = resolut.Replace("\r\nListen","");
				// No match, or a Listen with no digits after it, leaves text that cannot be
				// parsed; the exception is logged and -1 is returned.
				return Convert.ToInt32(resolut);
			}
			catch( Exception ex )
			{
				LogManager.OutputDebugString("[EXCEPTION] SystemMan.GetHTTPPortFile : " + ex.Message, SUB_LOG_TYPE.LOG_ERROR );
			}

			return -1;
		}

		private static string GetApachPath()
		{
			try
			{
				// Reads ServerRoot from a fixed Apache key under HKLM. If the key is absent,
				// OpenSubKey returns null, and the exception from using it is caught and logged.
				using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Apache Software Foundation\\Apache\\2.2.17"))
				{
					return (string)key.GetValue("ServerRoot");
				}
			}
			catch( Exception ex )
			{
				LogManager.OutputDebugString("[EXCEPTION] SystemMan.GetApachPath : " + ex.Message, SUB_LOG_TYPE.LOG_ERROR );
			}

			return "";
		}

		public static bool SetHTTPPort(int port, string ConfName )
		{
			// Uses the same path construction as GetHTTPPort, so reading and writing address the
			// same file.
			return SetHTTPPortFile( GetApachPath()+"\\conf\\" + ConfName, port);
		}

		private static bool SetHTTPPortFile( string path, int port )
		{
			try
			{
				string conf = File.ReadAllText( path );
				// Regex.Replace rewrites every CRLF-prefixed Listen directive and keeps any text
				// after the digits. A file with no match is written back unchanged and still
				// reports true.
				conf = Regex.Replace( conf, "\\r\\nListen \\d*", string.Format("\r\nListen {0}", port) );

				File.WriteAllText( path, conf );

				return true;
			}
			catch( Exception ex )
			{
				LogManager.OutputDebugString("[EXCEPTION] SystemMan.SetHTTPPortFile : " + ex.Message, SUB_LOG_TYPE.LOG_ERROR );
			}

			return false;
		}

		// WQL 문자열 리터럴 이스케이프
		private static string EscapeWqlString( string strValue )
		{
			// null passes straight through without escaping.
			if( strValue == null )
			{
				return null;
			}

			// Backslashes are escaped before single quotes so the backslashes added for quotes are
			// not doubled again; for example a'b\c becomes a\'b\\c, ready for use inside a
			// single-quoted WQL literal.
			return strValue.Replace( "\\", "\\\\" ).Replace( "'", "\\'" );
		}

        public static bool StopWin32Service( string strServiceName )
        {
            try
            {
                // Stops the named service, waiting up to 90 seconds. It returns true when the
                // service stopped, was already stopped, or timed out (after the service's
                // executable processes are killed). It returns false on any other error, also
                // after killing them.
                LogManager.OutputDebugString( string.Format("[INFO] SystemMan.StopWin32Service({0})", strServiceName ) );

                ManagementPath path = new ManagementPath( string.Format("Win32_Service.Name='{0}'", strServiceName ) );

                TimeSpan timeout = new TimeSpan(0, 0, 90);				// Timeout 90초

                if ( path != null )
                {
                    using( ServiceController serviceController = new ServiceController() )
                    {
                        serviceController.ServiceName = strServiceName;
                        // Every state other than Stopped, whether pending, running or paused, is
                        // sent Stop and then waited on.
                        switch( serviceController.Status )
                        {
                            case ServiceControllerStatus.StartPending:
                            case ServiceControllerStatus.StopPending:
                            case ServiceControllerStatus.Running:
                            case ServiceControllerStatus.ContinuePending:
                            case ServiceControllerStatus.PausePending:
                            case ServiceControllerStatus.Paused:
                                serviceController.Stop();
                                serviceController.WaitForStatus(ServiceControllerStatus.Stopped, timeout );
                                if( serviceController.Status != ServiceControllerStatus.Stopped )
                                {
                                    // This throw routes a service that has not reached Stopped
                                    // into the same timeout handler as a WaitForStatus timeout.
                                    throw new System.ServiceProcess.TimeoutException();
                                }
                                break;

                            case ServiceControllerStatus.Stopped:
                                break;
                        }
                    }
                }
            }
            catch( System.ServiceProcess.TimeoutException ex )
            {
                LogManager.OutputDebugString( string.Format("[EXCEPTION] TimeoutException SystemMan.StopWin32Service({0})  : {1}", strServiceName, ex.Message ) );

                // The timeout path looks up the service's PathName through WMI, kills processes
                // named after its executable and still reports success.
                ManagementObjectSearcher myProcess = new ManagementObjectSearcher(string.Format("SELECT PathName FROM Win32_Service WHERE Name='{0}'", EscapeWqlString(strServiceName)));
                foreach (ManagementObject proces in myProcess.Get())
                {
                    KillWin32Process((string)proces["PathName"]);
                }
                return true;
            }
            catch( Exception ex )
            {
                LogManager.OutputDebugString( string.Format("[EXCEPTION] Exception SystemMan.StopWin32Service({0}) : {1}", strServiceName, ex.Message) );
                // Other failures, such as an unknown service name making Status throw, also kill
                // matching processes but return false.
                ManagementObjectSearcher myProcess = new ManagementObjectSearcher(string.Format("SELECT PathName FROM Win32_Service WHERE Name='{0}'", EscapeWqlString(strServiceName)));
                foreach (ManagementObject proces in myProcess.Get())
                {
                    KillWin32Process((string)proces["PathName"]);
                }
                return false;
            }

            return true;
        }

		/**
		 *  1 : 이미 실행중 , 0 : 실행에 성공,  -1 : 실패 (Win32 오류 시 오류 코드)
		 * */
        public static int StartWin32Service( string strServiceName )
        {
            try
            {
                // Brings the named service to Running, waiting up to 90 seconds for each
                // transition.
                LogManager.OutputDebugString( string.Format("[INFO] SystemMan.StartWin32Service({0})", strServiceName ) );

                ManagementPath path = new ManagementPath( string.Format("Win32_Service.Name='{0}'", strServiceName));

                TimeSpan timeout = new TimeSpan(0, 0, 90);				// Timeout 90초

                if ( path != null )
                {
                    using( ServiceController serviceController = new ServiceController() )
                    {
                        serviceController.ServiceName = strServiceName;
                        switch( serviceController.Status )
                        {
                            case ServiceControllerStatus.StartPending:

                            case ServiceControllerStatus.Running:
                                // StartPending falls through to this case and is reported as
                                // already running, without waiting for the service to finish
                                // starting.
                                return 1;

                            // StopPending and the pause-related states are brought to Stopped,
                            // then started, each waited on for up to 90 seconds.
                            case ServiceControllerStatus.StopPending:

                            case ServiceControllerStatus.ContinuePending:
                            case ServiceControllerStatus.PausePending:
                            case ServiceControllerStatus.Paused:
                                // A service that is already stopping is not sent Stop again;
                                // it is only waited on until it reaches Stopped.
                                if( serviceController.Status != ServiceControllerStatus.StopPending )
                                {
                                    serviceController.Stop();
                                }
                                serviceController.WaitForStatus(ServiceControllerStatus.Stopped, timeout );
                                serviceController.Start();
                                serviceController.WaitForStatus(ServiceControllerStatus.Running, timeout );

                                return 0;
                            case ServiceControllerStatus.Stopped :
                                // A stopped service is started directly and waited on until it
                                // reports Running.
                                serviceController.Start();
                                serviceController.WaitForStatus(ServiceControllerStatus.Running, timeout );

                                return 0;
                        }
                    }
                }
            }
            catch( System.ServiceProcess.TimeoutException )
            {
                // A wait that exceeds 90 seconds ends here and returns -1.
                return -1;
            }
            catch( Exception ex )
            {
                // Errors that wrap a Win32Exception, such as a failed Start, return that
                // exception's NativeErrorCode instead of -1.
                if( ex.InnerException is Win32Exception )
                {
                    return ( ex.InnerException as Win32Exception ).NativeErrorCode;
                }
                else
                {
                    return -1;
                }
            }
            // Reached only if the status matches none of the cases above.
            return -1;
        }

		// 프로세스 강제 종료
        public static bool KillWin32Process(string strPathName)
        {
            string strHead = null;
            string strExeName = null;

            try
            {
                // The process name is the text after the last backslash, with the last extension
                // removed. Example: C:\Svc\bin\svc.exe gives svc, and every running process with
                // that name is killed, not only the service's own process.
                strHead = strPathName.Substring(strPathName.LastIndexOf("\\") + 1);
                strExeName = strHead.Substring(0, strHead.LastIndexOf("."));

                Process[] appProcess = Process.GetProcessesByName(strExeName);
                foreach (Process p in appProcess)
                {
                    p.Kill();
                }
            }
            catch (Exception ex)
            {
                // A file part with no dot makes Substring throw; that error and any failure from
                // Kill are logged, and a Kill failure ends the loop early.
                LogManager.OutputDebugString(string.Format("[EXCEPTION] SystemControl.KillWin32Process({0}) :  {1}", strExeName, ex.Message));
            }

            // Returns true in every case, so callers cannot tell whether anything was killed.
            return true;
        }

		// 수신 데이터 ( 응답 / 이벤트 복사본 )
		private class RecvData
		{
			/// <summary>
			/// m_nType records which of the two payload kinds m_Data holds.
			/// </summary>
			public RECV_DATA_TYPE m_nType;
			public object m_Data;

			public RecvData( RECV_DATA_TYPE type, object data )
			{
				m_nType = type;

				// data is cast to the type implied by type and stored as the result of its Copy().
				// A mismatched object throws InvalidCastException, and NONE leaves m_Data null.
				switch( type )
				{
					case RECV_DATA_TYPE.RESPONSE:
						m_Data = ( ( RequestObj )data ).Copy( );
						break;

					case RECV_DATA_TYPE.EVENT:
						m_Data = ( ( EventObj )data ).Copy( );
						break;
				}
			}
		}

		// 수신 데이터 종류
		private enum RECV_DATA_TYPE
		{
			/// <summary>
			/// NONE has no matching case in the RecvData constructor, so it yields no payload.
			/// </summary>
			NONE = 0,
			RESPONSE = 1,
			EVENT = 2,
		}
	}


	/// <summary>
	/// 미디어 요청 토큰
	/// </summary>
    internal class MediaToken
    {
        public UInt32 m_nSessID;					// SessionID ( Media Transport Lib 에서만 사용 동기화 오브젝트 식별자 )
        public UInt32 m_nVideoUID;					// VideoUID
        public UInt32 m_nMediaID;					// MediaID 비디오당 유일한 토큰값
        public bool m_bMulticast;                   // 멀티 캐스트 플래그
        public Guid m_DeviceUuid = Guid.Empty;		// DeviceUUID
        public Guid	m_CamUuid = Guid.Empty;			// VideoUUID
        public STREAM_TYPE m_nStreamType;			// Stream Type( Normal Sub recoding ... )
        public MEDIA_PROTOCOL_TYPE m_nPtclType;		// Protocol Type( Rtsp Udp Multicast Rtp ... )
        public MAN_TYPE m_nReqMan;					// 요청맨
        public bool m_bListen;						// Listen 여부
        public bool m_bTalk;						// Talk 여부
        /// <summary>
        /// The callback invoked by OnMedia; it must be assigned before OnMedia runs, because
        /// OnMedia calls it without a null check.
        /// </summary>
        public CommonLib.IManager.DeleOnMedia D_OnMedia;
        public TRANSCODER_PROFILE_TYPE m_TranscoderProfileType;
        public MediaToken()
        {
        }
        ~MediaToken()
        {
        }

		public void OnMedia( MediaObj MedObj )	
		{
			D_OnMedia( MedObj );
		}
    };
	/// <summary>
	/// Media Agent 중앙 관리자
	/// </summary>
    internal class MediaAgentCenter
    {
        /// <summary>
        /// The primary index from agent MID to agent. In every method shown, the lock on this
        /// dictionary also guards m_dicMediaAgentUuid.
        /// </summary>
        public Dictionary<UInt32, MediaAgent> m_dicMediaAgentMid;														// AgentMID
        /// <summary>
        /// The secondary index from camera UUID to the MIDs of that camera's agents. Lists are
        /// created on the first Add for a camera and stay in place, possibly empty, after Del.
        /// </summary>
        public Dictionary<Guid, List<UInt32>> m_dicMediaAgentUuid;														// Video UUID 

        public MediaAgentCenter( )
        {
            m_dicMediaAgentMid = new Dictionary<UInt32,MediaAgent>();
            m_dicMediaAgentUuid = new Dictionary<Guid,List<UInt32>>();
        }
        ~MediaAgentCenter()
        {
        }

		// Agent 추가
        public void Add( MediaAgent mediaAgent )
        {
            lock( m_dicMediaAgentMid )
            {
                // Adding a MID that is already present does nothing, so the first agent registered
                // under a MID stays.
                if( m_dicMediaAgentMid.ContainsKey( mediaAgent.m_nAgentMID ) == true )
                {
                    return;
                }
                
                m_dicMediaAgentMid.Add( mediaAgent.m_nAgentMID, mediaAgent );

                lock( m_dicMediaAgentUuid )
                {
                    if( m_dicMediaAgentUuid.ContainsKey( mediaAgent.m_CamUuid ) == false )
                    {
                        m_dicMediaAgentUuid.Add( mediaAgent.m_CamUuid, new List<uint>() );
                    }
                    List<uint> arrAgentMid = m_dicMediaAgentUuid[mediaAgent.m_CamUuid];
                    // List.Find returns 0 when no element matches, so a MID is appended only when
                    // it is not already listed; a MID of 0 always reads as absent.
                    if( arrAgentMid.Find( ( uint item) => {return item == mediaAgent.m_nAgentMID;}) == 0)
                    {
                        arrAgentMid.Add(mediaAgent.m_nAgentMID);
                    }
                }
            }
        }

		// Agent 삭제
        public void Del(UInt32 nAgentMid)
        {
            lock (m_dicMediaAgentMid)
            {
                if (m_dicMediaAgentMid.ContainsKey(nAgentMid) == false)
                {
                    return;
                }
                // The agent is fetched before removal to learn its camera UUID; the nested lock on
                // the same dictionary is re-entrant, so this call does not block.
                MediaAgent mediaAgent = GetMediaAgent(nAgentMid);

				m_dicMediaAgentMid.Remove( nAgentMid );

				if (mediaAgent != null && m_dicMediaAgentUuid.ContainsKey(mediaAgent.m_CamUuid) == true)
				{
					List<uint> arrAgentMid = m_dicMediaAgentUuid[mediaAgent.m_CamUuid];
					// Only the MID is removed from the camera's list; the list itself stays even
					// when it becomes empty.
					arrAgentMid.Remove(nAgentMid);
				}
            }
        }

		// 전체 Agent 가져오기
        public List<MediaAgent> GetMediaAgentAll( )
        {
            lock( m_dicMediaAgentMid )
            {
                // Returns a snapshot list, so callers can iterate over it without holding the
                // lock.
                return m_dicMediaAgentMid.Values.ToList();
            }
        }

		// 특정 Agent 가져오기
        public MediaAgent GetMediaAgent(UInt32 nAgentMid)
        {
            lock( m_dicMediaAgentMid )
            {
                if( m_dicMediaAgentMid.ContainsKey( nAgentMid ) == true )
                {
                    return m_dicMediaAgentMid[nAgentMid];
                }
            }
            return null;
        }

		// 특정 Agent 가져오기(N개)
		public List<MediaAgent> GetMediaAgent(List<UInt32> arrAgentMid)
		{
			lock (m_dicMediaAgentMid)
			{
				List<MediaAgent> arrMediaAgent = new List<MediaAgent>();

				// MIDs that are not registered are skipped, so the result can be shorter than the
				// input; the agents found keep the input order.
				foreach (UInt32 nAgentMid in arrAgentMid)
				{
					if (m_dicMediaAgentMid.ContainsKey(nAgentMid) == true)
					{
						arrMediaAgent.Add(m_dicMediaAgentMid[nAgentMid]);
					}
				}

				return arrMediaAgent;
			}
		}

		// 특정 Agent 가져오기
		public MediaAgent GetMediaAgentTokenMid(UInt32 nTokenMid)
		{
			lock (m_dicMediaAgentMid)
			{
				// MediaAgent 순회
				foreach (MediaAgent mediaAgent in m_dicMediaAgentMid.Values.ToList())
				{
					// Agent Mid 검색
					lock (mediaAgent.m_lstToken)
					{
						foreach (MediaToken it in mediaAgent.m_lstToken)
						{
							if (it.m_nMediaID == nTokenMid)
							{
								return mediaAgent;
							}
						}
					}
				}
				return null;
			}
		}

		// 카메라의 모든 Agent 가져오기 ( Device UUID )
		public List<MediaAgent> GetMediaAgentDevUuid(Guid deviceUuid)
		{
			lock (m_dicMediaAgentMid)
			{
				// Matches on m_DeviceUuid by scanning all agents rather than using the camera
				// index; the result is an empty list when no agent matches.
				return ( List<MediaAgent> )m_dicMediaAgentMid.Values.ToList().FindAll((MediaAgent item) => { return (item.m_DeviceUuid == deviceUuid); });
			}
		}

		// 카메라의 모든 Agent 가져오기 ( Cam UUID )
        public List<MediaAgent> GetMediaAgentCamUuid( Guid uuid )
        {
            lock( m_dicMediaAgentMid )
            {
                // An unknown camera UUID gives null, while a known one gives a list that may be
                // empty.
                if( m_dicMediaAgentUuid.ContainsKey( uuid ) == true )
                {
                    return GetMediaAgent(m_dicMediaAgentUuid[uuid]);
                }
            }
            return null;
        }

		// 카메라의 특정 Agent 가져오기 ( Stream Type 및 Protocol Type 일치하는 )
        public List<MediaAgent> GetMediaAgent(Guid uuid, STREAM_TYPE nStreamType, MEDIA_PROTOCOL_TYPE nPtclType)
        {
            lock( m_dicMediaAgentMid )
            {
                // Filters the camera's agents by stream type and protocol type; when the camera is
                // unknown, the result is null.
                List<MediaAgent> arrMediaAgent = GetMediaAgentCamUuid( uuid );
                if (arrMediaAgent != null)
                {
					return (List<MediaAgent>)arrMediaAgent.FindAll((MediaAgent item) =>
					{
						return (item.m_nStreamType == nStreamType && item.m_nPtclType == nPtclType);
					});
                }
            }
            return null;
        }

		// 카메라의 특정 Agent 가져오기 ( Profile 및 Stream Type 일치하는 )
        public MediaAgent GetMediaAgent( Guid uuid, uint nVideoInx, STREAM_TYPE nStreamType, MEDIA_PROTOCOL_TYPE nPtclType )
        {
            lock( m_dicMediaAgentMid )
            {
                List<MediaAgent> arrMediaAgent = GetMediaAgentCamUuid( uuid );
                if( arrMediaAgent != null )
                {
                    // Returns the first agent matching profile, stream type and protocol type, or
                    // null when none does.
                    return arrMediaAgent.Find( ( MediaAgent item ) => { return item.m_nVideoProfile == nVideoInx && item.m_nStreamType == nStreamType && item.m_nPtclType == nPtclType; } );
                }
            }
            return null;
        }

		// 카메라의 특정 Agent 가져오기 ( Profile, Stream Type 및 Session ID 일치하는 )
		public MediaAgent GetMediaAgent(Guid uuid, uint nVideoInx, STREAM_TYPE nStreamType, MEDIA_PROTOCOL_TYPE nPtclType, UInt32 nSessionId)
		{
			lock (m_dicMediaAgentMid)
			{
				// Narrows the single agent found above by requiring one of its tokens to carry
				// nSessionId. Only that first agent is checked, so a later agent with the same
				// profile and types is never considered.
				MediaAgent mediaAgent = GetMediaAgent(uuid, nVideoInx, nStreamType, nPtclType);
				if (mediaAgent != null)
				{
					lock (mediaAgent.m_lstToken)
					{
						if (mediaAgent.m_lstToken.Find((MediaToken item) => { return (item.m_nSessID == nSessionId); }) != null)
						{
							return mediaAgent;
						}
					}
				}
				return null;
			}
		}
    }


	public class ISystemInput : CommonLib.IManager.IManInput
	{
		public ISystemInput( CommonLib.IManager.BaseMan baseMan, MAN_TYPE nDestManType )
		{
			// m_nManType is fixed to MAN_SYSTEM, while the destination type and the BaseMan come
			// from the caller.
			m_nManType = MAN_TYPE.MAN_SYSTEM;
			m_nDestManType = nDestManType;
			m_BaseMan = baseMan;
		}

		public override int OnResponse(RequestObj ResObj)
		{
			// Each callback is forwarded unchanged to m_BaseMan, and its return value is passed
			// back.
			return m_BaseMan.OnResponse( ResObj );
		}

		public override int OnEvent(EventObj EvtObj)
		{
			return m_BaseMan.OnEvent( EvtObj );
		}

		public override int OnMedia(MediaObj MedObj)
		{
			return m_BaseMan.OnMedia( MedObj );
		}
	}

	public class IViewInputSink : CommonLib.IManager.IManInputSink
    {
        public IViewInputSink( CommonLib.IManager.BaseMan baseMan, MAN_TYPE nDestManType ) : base()
        {
            // Built like ISystemInput but on the sink side; it identifies itself as MAN_SYSTEM
            // toward nDestManType.
            m_nManType = MAN_TYPE.MAN_SYSTEM;
            m_nDestManType = nDestManType;
            m_BaseMan = baseMan;
        }
        ~IViewInputSink()
        {
        }


        public override int Request(ref RequestObj ReqObj)
        {
            // ReqObj is passed on by ref, so a replacement object assigned by m_BaseMan.Request
            // reaches the original caller.
            return m_BaseMan.Request(ref ReqObj);
        }
    }

}
