/*
 * Pack URIs of the tilt-direction images, each with a night variant, stored in the
 * Aura.Installation assembly's Resources/Images folder.
 */
namespace Aura.Core.Constants
{
    public class Constants
    {
        /// <summary>
        /// The leading slash and ";component" form is WPF pack syntax for a resource compiled into
        /// the named assembly. These paths resolve only when that assembly can be loaded.
        /// </summary>
        public static string CorTiltLeftDown = "/Aura.Installation;component/Resources/Images/tilt_left_down.png";
        public static string CorTiltLeftDownNight = "/Aura.Installation;component/Resources/Images/tilt_left_down_night.png";
        public static string CorTiltLeftUp = "/Aura.Installation;component/Resources/Images/tilt_left_up.png";
        public static string CorTiltLeftUpNight = "/Aura.Installation;component/Resources/Images/tilt_left_up_night.png";
        public static string CorTiltRightDown = "/Aura.Installation;component/Resources/Images/tilt_right_down.png";
        public static string CorTiltRightDownNight = "/Aura.Installation;component/Resources/Images/tilt_right_down_night.png";
        public static string CorTiltRightUp = "/Aura.Installation;component/Resources/Images/tilt_right_up.png";
        public static string CorTiltRightUpNight = "/Aura.Installation;component/Resources/Images/tilt_right_up_night.png";
    }
}
