/*
 * Declares the shapes that web service JSON bodies are read into or written from. Most classes are
 * empty; the others expose only string ids, names and a few numbers. List replies wrap their items
 * in one property named after the list's key: content for channel pages and mappings, and
 * upper-case EMAIL, SITE, USER and USERGROUP elsewhere. Property names keep the service's
 * spelling, lower-case guid in channel, component and registration models and upper-case UID in
 * user, site and email models, so with no name attributes a rename changes the JSON key it binds
 * to.
 */
using System.Collections.Generic;

namespace WebServiceStubDll
{
    // JSON bodies of the web service calls: each holds only the members that are read or written;
    // the others pass through the client as they are.
    public class AssignStubModel { }
    public class BaseObjStubModel { }
    public class ChannelListPageStubModel
    {
        /// <summary>
        /// Items of one page of channels; each carries only guid and name.
        /// </summary>
        public List<ChannelStubModel> content { get; set; }
    }
    public class ChannelListStubModel { }
    public class ChannelMappingListStubModel
    {
        public List<ChannelMappingStubModel> content { get; set; }
    }
    public class ChannelMappingStubModel { }
    public class ChannelStubModel
    {
        public string guid { get; set; }
        public string name { get; set; }
    }
    public class ComponentListStubModel { }
    public class ComponentStatusStubModel { }
    public class ComponentStubModel
    {
        public string guid { get; set; }
        /// <summary>
        /// parentGuid holds another guid as a plain string; nothing here checks that it exists.
        /// </summary>
        public string parentGuid { get; set; }
        /// <summary>
        /// type is a number, not text; its values have no names here.
        /// </summary>
        public long type { get; set; }
        public string name { get; set; }
    }
    public class DDNSStubModel { }
    public class DeviceChannelMappingListStubModel { }
    public class DeviceListStubModel { }
    public class DeviceStubModel { }
    public class EmailListStubModel
    {
        public List<EmailStubModel> EMAIL { get; set; }
    }
    public class EmailStubModel
    {
        public string UID { get; set; }
    }
    public class EntityStubModel { }
    public class EventActionListStubModel { }
    public class EventActionQueryStubModel { }
    public class EventMessageStubModel { }
    public class EventTypeListStubModel { }
    public class FavoriteListStubModel { }
    public class FederationsiteStubModel { }
    public class FileInfoStubModel { }
    public class LayoutListStubModel { }
    public class LicenseListStubModel { }
    public class LogMessageStubModel { }
    public class LogQueryStubModel { }
    /// <summary>
    /// Login body: the account id and password plus the caller's ip, a numeric service code and the
    /// client version string.
    /// </summary>
    public class LoginRequestStubModel
    {
        public string id { get; set; }
        public string password { get; set; }
        public string ip { get; set; }
        public int service { get; set; }
        public string clientVersion { get; set; }
    }
    public class LoginResponseStubModel
    {
        /// <summary>
        /// Of the login reply, only the strings SessionId, UID, UserGroupUID and LicenseCap and two
        /// long numbers are bound.
        /// </summary>
        public string SessionId { get; set; }
        public string UID { get; set; }
        public string UserGroupUID { get; set; }
        public long PasswordChangePeriod { get; set; }
        public long LicenseFeatureID { get; set; }
        public string LicenseCap { get; set; }
    }
    public class ManagementServerStubModel { }
    public class NtpSettingStubModel { }
    public class PresetGroupListStubModel { }
    public class PresetListStubModel { }
    public class RecordScheduleListStubModel { }
    public class RegisterChannelResStubModel { }
    public class RegisterResListStubModel { }
    public class RegisterResStubModel
    {
        /// <summary>
        /// Registration reply binds only a guid.
        /// </summary>
        public string guid { get; set; }
    }
    public class ScheduleListStubModel { }
    public class SequenceListStubModel { }
    public class SequenceStubModel { }
    public class SiteListStubModel
    {
        public List<SiteStubModel> SITE { get; set; }
    }
    public class SiteOrderingStubModel { }
    public class SiteStubModel
    {
        public string UID { get; set; }
    }
    public class SpotListStubModel { }
    public class SpotStubModel { }
    public class TsmResponseStubModel
    {
        /// <summary>
        /// The reply's code is kept as text.
        /// </summary>
        public string code { get; set; }
    }
    public class TypeConfigStubModel { }
    public class UserGroupListStubModel
    {
        public List<UserGroupStubModel> USERGROUP { get; set; }
    }
    public class UserGroupMappingListStubModel { }
    public class UserGroupStubModel
    {
        public string UID { get; set; }
    }
    public class UserListStubModel
    {
        public List<UserStubModel> USER { get; set; }
    }
    public class UserStubModel
    {
        /// <summary>
        /// A user carries its own UID and a ParentUID, both strings.
        /// </summary>
        public string UID { get; set; }
        public string ParentUID { get; set; }
    }
    public class WallLayoutListStubModel { }
    public class WallLayoutStubModel { }
    public class WorkFlowMessageStubModel { }
}
