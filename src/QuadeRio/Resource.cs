/*
 * Holds the English message texts for the conversions in a single shared AppMain instance, plus
 * the numeric codes of the conversion targets.
 */
namespace QuadeRio.Resource
{
    /// <summary>
    /// The texts the conversions show, in English.
    /// </summary>
    public class AppMain
    {
        public string OUTLOOK_PROFLIE_CONVERTED = "The conversion is complete.";
        public string OUTLOOK_PROFLIE_CANCELED = "The conversion was stopped.";
        public string TAR_NOT_WRITTEN = "The tar.gz archive could not be written.";
        /// <summary>
        /// Starts with a newline so it can be appended to another message; the next field does the
        /// same.
        /// </summary>
        public string EXCHANGE_EMAIL_ID = "\nSaved to: ";
        public string OUTLOOK_EXCHANGE_PROFLIE_CONVERTED = "\nMessages uploaded to the Office 365 folder: ";
        public string DEMO_MESSAGE = "This is the demo version.";
        public string DOMINO_VERSION_MSG1 = "The Lotus Notes version could not be read.";
        public string AT_LEAST_REQUIRED_DOMINO_VERSION = "Lotus Notes 8.5 or later must be installed.";
        public string DOMINO_TEMPLATE_NOTCORRECT_MSG1 = "The Lotus Notes mail template could not be used.";
        public string DOMINO_TEMPLATE_NOTCORRECT_MSG2 = "Check the templates of your Lotus Notes installation.";
        public string TEMPLATE_DIRECTORY = "templates";
        public string MAIL_TEMPLATE_NAME = "mail";
        public string NOTES_VERSION_REMOVE1 = ".";
        public string NOTES_VERSION_REMOVE2 = " ";
    }

    public static class GlobalVariables
    {
        /// <summary>
        /// Created once, when GlobalVariables is first used, and shared by all callers. Its fields
        /// are not readonly, so a change made anywhere is seen everywhere.
        /// </summary>
        public static AppMain _AppMain = new AppMain();
    }

    public static class GlobalConstants
    {
        /// <summary>
        /// The values are explicit and not consecutive (0, 9, 10, 11), so they cannot be used as
        /// the indexes 0 to 3.
        /// </summary>
        public enum TARGET
        {
            PST = 0,
            TAR_GZ = 9,
            NSF = 10,
            EXCHANGE = 11
        }
    }
}
