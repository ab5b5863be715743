using CPRMeter.Controls;

namespace CPRMeter.Extensions
{
    public static class DialogBoxFrameExtensions
    {
        public static void DisableShadow(this DialogBoxFrame frame)
        {
            frame.HasShadow = false;
        }

        /// <summary>
        /// Shows the CPRmeter logo above the frame's content.
        /// </summary>
        public static void EnableLogo(this DialogBoxFrame frame)
        {
            frame.IsLogoVisible = true;
        }
    }
}
