/*
 * Constant labels for the AWS activities' designer attributes: the toolbox category, display
 * names, property groups, and the empty text used as every property description.
 */
namespace Galvoza.AWS
{
    public static class Strings
    {

        public const string EMPTY = "";
        public const string CATEGORY = "Galvoza.AWF";
        public const string ACTIVITY_NAME = "AWF Get";
        public const string ACTIVITY_POST_NAME = "AWF Post";
        
        public const string CATEGORY_INPUT = "Input";
        public const string CATEGORY_OUTPUT = "Output";

        public const string IN_CONTENT = "In Content";
    }
}
