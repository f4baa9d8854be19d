/*
 * Holds two mutable static int settings that can be reassigned at run time.
 */
namespace CustomerPanel.Data.Helpers
{
    public static class ConfigurationParameters
    {
        #region config_pips

        public static int AddByProcedure = 2300;
        public static int DefaultLanguage = 2328;

        #endregion
    }
}
