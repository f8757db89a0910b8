/*
 * Wraps one of six sync directions in a comparable object that only the static factories create,
 * since the constructor is protected. Two instances are equal, hash alike and compare equal with
 * == whenever they hold the same enum value, and ToString gives the display label.
 */
namespace OutlookSyncback.Core
{
    public class SyncRule
    {
        protected SyncRule(SyncEnumRule value)
        {
            this.value = value;
        }

        public SyncEnumRule getValue()
        {
            return value;
        }

        public override bool Equals(object obj)
        {
            // The type test comes first, so null or any other type gives false instead of throwing
            // a cast exception.
            return obj is SyncRule && value == ((SyncRule)obj).value;
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }

        public static bool operator==(SyncRule x, SyncRule y)
        {
            // Static object.Equals returns true for two nulls and false when only one is null;
            // otherwise it calls the override above.
            return Equals(x, y);
        }

        public static bool operator!=(SyncRule x, SyncRule y)
        {
            return !Equals(x, y);
        }

        public override string ToString()
        {
            // Any value outside the six named cases falls through and yields this empty string.
            string ret = "";
            switch(value)
            {
                case SyncEnumRule.None:
				    ret = "None";
					break;
				case SyncEnumRule.Both:
					ret = "Bi-directional sync";
					break;
				case SyncEnumRule.PCInc:
					ret = "Update PC";
					break;
				case SyncEnumRule.PCRepl:
					ret = "Replace PC";
					break;
				case SyncEnumRule.USBInc:
					ret = "Update USB";
					break;
				case SyncEnumRule.USBRepl:
					ret = "Replace USB";
					break;
			}
            return ret;
        }

        /// <summary>
        /// Numbering starts at 1, so the zero default of this enum is not a named rule.
        /// </summary>
        public enum SyncEnumRule
        {
            None = 1,
            USBInc = 2,
            USBRepl = 3,
            PCInc = 4,
            PCRepl = 5,
            Both = 6
        }

        public static SyncRule None()
        {
            return new SyncRule(SyncEnumRule.None);
        }
        public static SyncRule USBInc()
        {
            return new SyncRule(SyncEnumRule.USBInc);
        }
        public static SyncRule USBRepl()
        {
            return new SyncRule(SyncEnumRule.USBRepl);
        }
        public static SyncRule PCInc()
        {
            return new SyncRule(SyncEnumRule.PCInc);
        }
        public static SyncRule PCRepl()
        {
            return new SyncRule(SyncEnumRule.PCRepl);
        }
        public static SyncRule Both()
        {
            return new SyncRule(SyncEnumRule.Both);
        }

        protected SyncEnumRule value;
    }
}
