// Stand-in for CefSharp: the process-wide start and stop of the browser engine. No engine is
// started; the settings are kept so the shell's start-up can be followed.
namespace CefSharp
{
    public static class Cef
    {
        /// <summary>
        /// The settings handed to Initialize; null before it and after Shutdown.
        /// </summary>
        public static CefSettings Settings { get; private set; }

        public static bool Initialize(CefSettings settings)
        {
            Settings = settings;
            return true;
        }

        public static void Shutdown()
        {
            Settings = null;
        }
    }

    public static class CefSharpSettings
    {
        public static bool LegacyJavascriptBindingEnabled { get; set; }
    }
}
