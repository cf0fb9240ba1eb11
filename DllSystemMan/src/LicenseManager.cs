/*
 * Keeps a HASP licence session open for one feature and reports its state to the system manager.
 * The constructor logs in and arms a timer that fires every 8 hours (8 * 3600 * 1000 = 28,800,000
 * ms). On two of every three ticks it checks the open session by reading from the key's read-write
 * file; on the third it logs out and logs in again. Every tick then sends an
 * MG_EVENT_LICENSE_UPDATE event with activation, server name, product name and key id.
 */
using System;
using System.Threading;
using System.Xml;

using Aladdin.HASP;
using LogLib;
using CommonLib;
using CommonLib.Control;

namespace DllSystemMan
{
	internal class LicenseManager : IDisposable
	{
		/// <summary>
		/// The feature passed to Login; only the constructor sets it, so ResetServerInfo does not
		/// change it.
		/// </summary>
		private LICENSE_FEATURE_ID m_featureID;
		private Timer m_LicenseCheckTimer;
		private CommonLib.IManager.IBaseMan m_ISysMan = null;
		private Hasp m_Hasp;
		/// <summary>
		/// Result of the latest login or session check; while it is false, the timer handler skips
		/// session checks until the next re-login.
		/// </summary>
		private bool m_bLicenseActivation = false;
		/// <summary>
		/// Counts ticks since the last re-login; once it reaches MAX_LICENSE_CHECK_COUNT, the next
		/// tick logs in again.
		/// </summary>
		private int m_nLicenseCheckCnt = 0;
		private const int MAX_LICENSE_CHECK_COUNT = 2;
		private const int LICENSE_CHECK_PERIOD_MS = 8 * 3600 * 1000;
		private string m_strServerName = "";
		private string m_strProductName = "";
		private Guid m_MgUuid = Guid.Empty;

		public LicenseManager(CommonLib.IManager.IBaseMan ISysMan, LICENSE_FEATURE_ID featureNumber, string serverName, Guid mgUuid)
		{
			m_strServerName = serverName;
			m_strProductName = featureNumber.ToString();
			m_MgUuid = mgUuid;
			m_ISysMan = ISysMan;
			m_featureID = featureNumber;
			// Created without a schedule; StartLicenseCheckTimer arms it after the first login, so
			// the handler never runs before m_bLicenseActivation is set.
			m_LicenseCheckTimer = new Timer(LicenseCheckTimerHandler);
			m_bLicenseActivation = Login();

			StartLicenseCheckTimer();
		}

		~LicenseManager()
		{
			Dispose();
		}

		/// <summary>
		/// Changes only what later events and GetLicenseInfo report; the current session stays as
		/// it is.
		/// </summary>
		public void ResetServerInfo(LICENSE_FEATURE_ID featureNumber, string serverName, Guid mgUuid)
		{
			m_strServerName = serverName;
			m_strProductName = featureNumber.ToString();
			m_MgUuid = mgUuid;
		}

		/// <summary>
		/// Disarms the timer first so that no new tick starts while the session is being closed.
		/// </summary>
		public void Dispose()
		{
			StopLicenseCheckTimer();

			Logout();

			if (m_LicenseCheckTimer != null)
			{
				m_LicenseCheckTimer.Dispose();
				m_LicenseCheckTimer = null;
			}
		}

		public bool IsActivation()
		{
			return ((m_Hasp != null) && (m_Hasp.IsLoggedIn()));
		}

		/// <summary>
		/// Builds the same single-key License that NotifyLicenseUpdate sends, for callers that ask
		/// for it directly.
		/// </summary>
		public License GetLicenseInfo()
		{
			License license = new License();
			license.Uuid = m_MgUuid;

			License.KeyInfo key = new License.KeyInfo();
			license.lstKeyInfo.Add(key);
			key.bActivation = m_bLicenseActivation;
			key.strSeverName = m_strServerName;
			key.strProductName = m_strProductName;
			key.strLicenseID = GetLicenseID();
			return license;
		}

		private void NotifyLicenseUpdate()
		{
			EventObj @event = new EventObj(EVENT_TYPE.MG_EVENT_LICENSE_UPDATE);
			License license = new License();
			license.Uuid = m_MgUuid;

			License.KeyInfo key = new License.KeyInfo();
			license.lstKeyInfo.Add(key);
			key.bActivation = m_bLicenseActivation;
			key.strSeverName = m_strServerName;
			key.strProductName = m_strProductName;
			key.strLicenseID = GetLicenseID();
			@event.m_lstData.Add(license);

			m_ISysMan.OnEvent(@event);
		}

		/// <summary>
		/// Disposes any earlier Hasp object before creating a new one, so each login starts from a
		/// fresh object. Failures are logged, not thrown, and the result is whether the new object
		/// reports a logged-in state.
		/// </summary>
		private bool Login()
		{
			Logout();

			try
			{              
				HaspFeature tempHaspFeture = HaspFeature.FromFeature((int)m_featureID);
                m_Hasp = new Hasp(tempHaspFeture);
				string log = $"[LicenseManager] featureNumber = {m_featureID}, tempHaspFeture = {tempHaspFeture.FeatureId}";
				LogManager.OutputDebugString(3, null, log);

				if (m_Hasp != null)
				{
					LogManager.OutputDebugString(3, null, "[LicenseManager] Login..");

					HaspStatus loginStatus = m_Hasp.Login(VendorCode.CodeToString);
					if (loginStatus != HaspStatus.StatusOk)
					{
						LogManager.OutputDebugString(3, null, "[LicenseManager] Fail to login. Hasp ErrorCode = " + loginStatus);
					}
					else
					{
						LogManager.OutputDebugString(3, null, "[LicenseManager] login successfully.");
					}
				}
				else
				{
					LogManager.OutputDebugString(3, null, "[LicenseManager] Fail to Initialize HASP");
				}
			}
			catch (DllBrokenException de)
			{
				LogManager.OutputDebugString(3, null, "[LicenseManager] Fail to login. HASP Exception Code = " + de.Message);
			}
			catch (Exception e)
			{
				LogManager.OutputDebugString(3, null, "[LicenseManager] Fail to login. Exception Code = " + e.Message);
			}

			return (m_Hasp != null) && m_Hasp.IsLoggedIn();
		}

		/// <summary>
		/// Logs out only if the session is open, but disposes and clears m_Hasp in either case; if
		/// a call throws, m_Hasp keeps its old value.
		/// </summary>
		private void Logout()
		{
			if (m_Hasp != null)
			{
				try
				{
					bool bLogin = m_Hasp.IsLoggedIn();
					LogManager.OutputDebugString(3, null, $"[LicenseManager] Current Login status check. IsLoggedIn({bLogin})");
					if (bLogin)
					{
						LogManager.OutputDebugString(3, null, "[LicenseManager] Log out Start");
						HaspStatus logoutStatus = m_Hasp.Logout();
						if (logoutStatus != HaspStatus.StatusOk)
						{
							LogManager.OutputDebugString(3, null, "[LicenseManager] Fail to logout. Hasp ErrorCode = " + logoutStatus);
						}
						else
						{
							LogManager.OutputDebugString(3, null, "[LicenseManager] Log out successfully");
						}
					}
					LogManager.OutputDebugString(3, null, "[LicenseManager] Hasp dispose..");
					m_Hasp.Dispose();
					m_Hasp = null;
					LogManager.OutputDebugString(3, null, "[LicenseManager] Hasp dispose ok");
				}
				catch (DllBrokenException de)
				{
					LogManager.OutputDebugString(3, null, "[LicenseManager] Fail to logout. HASP Exception Code = " + de.Message);
				}
				catch (Exception e)
				{
					LogManager.OutputDebugString(3, null, "[LicenseManager] Fail to logout. Exception Code = " + e.Message);
				}
			}
		}

		/// <summary>
		/// Reads the key's session info as XML and returns the text of
		/// /hasp_info/keyspec/hasp/haspid. It returns an empty string when there is no Hasp object,
		/// when neither the session nor the last check shows activation, or on any failure such as
		/// a missing node.
		/// </summary>
		private string GetLicenseID()
		{
			try
			{
				if (m_Hasp == null)
				{
					return "";
				}

				if ((m_Hasp != null) && (!m_Hasp.IsLoggedIn()) && (m_bLicenseActivation == false))
				{
					return "";
				}
				string strHaspInfo = null;
				m_Hasp.GetSessionInfo(Hasp.KeyInfo, ref strHaspInfo);
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(strHaspInfo);
				XmlNode nodeId = doc.DocumentElement.SelectSingleNode("/hasp_info/keyspec/hasp/haspid");
				return nodeId.InnerText;
			}
			catch
			{
				LogManager.OutputDebugString(3, null, "[LicenseManager] Fail to Get Hasp ID.");
			}

			return "";
		}

		/// <summary>
		/// Counts a successful 24-byte read from the read-write file as proof that the key is still
		/// present. It needs m_Hasp to be set; the handler calls it only while m_bLicenseActivation
		/// is true, and Login makes that true only when m_Hasp exists.
		/// </summary>
		private bool MaintainSession()
		{
			bool resultValue = false;

			HaspFile fileObject = m_Hasp.GetFile(HaspFileId.ReadWrite);
			byte[] bytesReadFromFile = new byte[24];
			HaspStatus status = fileObject.Read(bytesReadFromFile, 0, bytesReadFromFile.Length);

			if (status != HaspStatus.StatusOk)
			{
				resultValue = false;
			}
			else
			{
				resultValue = true;
			}

			return resultValue;
		}

		private void StartLicenseCheckTimer()
		{
			m_nLicenseCheckCnt = 0;
			// Due time and period are both 8 hours, so the first check comes 8 hours after start,
			// not at once.
			m_LicenseCheckTimer.Change(LICENSE_CHECK_PERIOD_MS, LICENSE_CHECK_PERIOD_MS);
		}

		private void StopLicenseCheckTimer()
		{
			if (m_LicenseCheckTimer != null)
			{
				// Passing -1 for both values disarms the timer without disposing it.
				m_LicenseCheckTimer.Change(-1, -1);
			}
		}

		/// <summary>
		/// With MAX_LICENSE_CHECK_COUNT at 2, the ticks run check, check, re-login and then repeat,
		/// so a re-login happens every 24 hours. A failed check causes the following checks to be
		/// skipped until that re-login.
		/// </summary>
		private void LicenseCheckTimerHandler(object obj)
		{
			if (m_nLicenseCheckCnt < MAX_LICENSE_CHECK_COUNT)
			{
				if (m_bLicenseActivation)
				{
					m_bLicenseActivation = MaintainSession();

					if (m_bLicenseActivation)
					{
						LogManager.OutputDebugString(3, null, "[LicenseManager] MaintainSession - Success ");
					}
					else
					{
						LogManager.OutputDebugString(3, null, "[LicenseManager] MaintainSession - Fail ");
					}
				}
				
				m_nLicenseCheckCnt++;
			}
			else
			{
				m_nLicenseCheckCnt = 0;

				m_bLicenseActivation = Login();

				if (m_bLicenseActivation)
				{
					LogManager.OutputDebugString(3, null, "[LicenseManager] Re-Login - Success ");
				}
				else
				{
					LogManager.OutputDebugString(3, null, "[LicenseManager] Re-Login - Fail ");
				}
			}

			// Sent after every tick, whether or not the state changed.
			NotifyLicenseUpdate();
		}
	}

	/// <summary>
	/// CodeToString is the text Login passes to Hasp.Login; Code gives the same text as bytes in
	/// the system's default encoding.
	/// </summary>
	public class VendorCode
	{
		private const string vendorCodeString = "<HASP_VENDOR_CODE>";

		public static byte[] Code
		{
			get { return System.Text.Encoding.Default.GetBytes(vendorCodeString); }
		}
		public static string CodeToString
		{
			get { return vendorCodeString; }
		}

	}
}
