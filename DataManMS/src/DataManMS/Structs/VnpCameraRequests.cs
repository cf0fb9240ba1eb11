// Request records of the camera image / tracking / focus commands the gateway's device module sends
// through DataManager.DM (CMD_IMAGE_*, CMD_AUTOTRACKING_*, CMD_IMAGE_FOCUS_*, CMD_PTZ_*_POS_NORMALIZE,
// CMD_DEFOG, CMD_ALARM_OUT_SETUP). Each becomes the attributes of the request's XML body (field name
// = attribute name); m_nParameter is the bit set of the fields the request changes.
namespace DataManMS.Structs
{
    public class ImageEnhancementRs
    {
        public uint m_nUID;
        public uint m_nParameter;
        public bool m_bDISEnable;
    }

    public class ImageCameraBacklight
    {
        public uint m_nParameter, m_nCompensationMode, m_nWDRLevel;
    }

    public class ImageCameraExposure
    {
        public uint m_nParameter, m_nPIRISMode, m_nPIRISPosition;
    }

    public class ImageCameraDayNight
    {
        public uint m_nParameter, m_nDayNightMode;
    }

    public class ImageCameraRs
    {
        public uint m_nUID;
        public ImageCameraBacklight m_ImageCameraBacklight = new ImageCameraBacklight();
        public ImageCameraExposure m_ImageCameraExposure = new ImageCameraExposure();
        public ImageCameraDayNight m_ImageCameraDayNight = new ImageCameraDayNight();
    }

    public class AutotrackingRs
    {
        public uint m_nUID;
        public uint m_nParameter;
        public bool m_bEnable;
    }

    public class AutotrackingControlRs
    {
        public uint m_nUID;
        public uint m_nParameter;
        public int m_nTargetLockCoordinateX;
        public int m_nTargetLockCoordinateY;
    }

    public class ImageFocusControlRs
    {
        public uint m_nUID;
        public uint m_nParameter;
        public int m_nFocus;
        public int m_nZoom;
    }

    public class PtzPosNormalize
    {
        public uint m_nUID;
        public float m_fPan, m_fTilt, m_fZoom;
        public uint m_nSpeed;
    }

    public class Defog
    {
        public int uid;
        public int cmd;
        public int mode;
        public uint level;
    }

    public class AlarmOutSetupRs
    {
        public uint m_nUID;
        public int m_nType;
        public int m_nMode;
        public int m_nDuration;
    }
}
