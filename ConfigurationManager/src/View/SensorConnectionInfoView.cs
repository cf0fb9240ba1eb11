using System.Windows.Controls;

namespace ConfigurationManager.View
{
    /// <summary>
    /// The sensor / alarm-out panel under the external device panel (its own content is not part
    /// of this tool's files).
    /// </summary>
    public class SensorConnectionInfoView : UserControl
    {
    }
}
