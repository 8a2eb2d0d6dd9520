/*
 * A single shared access point that hands out the EnumEx, SqlParse and StringUtil singletons
 * through properties, while Strings builds a new GStrings on every read.
 */
using RALROREL.Common.Utilities;

namespace RALROREL.Common
{
    public sealed class UtilityCollection
    {
        public static readonly UtilityCollection Instance = new UtilityCollection();

        /// <summary>
        /// Private so that Instance stays the only object.
        /// </summary>
        private UtilityCollection()
        {
        }

        public EnumEx EnumEx
        {
            get { return EnumEx.Instance; }
        }

        public SqlParse SqlParse
        {
            get { return SqlParse.Instance; }
        }

        public GStrings Strings
        {
            get { return new GStrings(); }
        }

        public StringUtil StringUtil
        {
            get { return StringUtil.Instance; }
        }

    }
}
