/*
 * Holds a price as a three-letter currency code followed by a numeric text value, built from parts
 * or read from a tag stream. Public setters validate their input and upper-case the currency, but
 * the stream constructor splits the text unchecked and leaves both fields null when fewer than
 * four characters arrive. IsValid rechecks both fields.
 */
namespace Tags.ID3.ID3v2Frames
{
    public class Price
    {
        protected string _Value;
        protected string _Currency;

        public Price(string Currency, string Value)
        {
            // Currency is set first, so a bad code throws before the value is checked.
            this.Currency = Currency;
            this.Value = Value;
        }

        public Price(System.IO.TagStream Data, int Length)
        {
            string Text = Data.ReadText(Length, TextEncodings.Ascii);

            if (Text.Length < 4)
                return;

            // For example "USD12.50" gives currency "USD" and value "12.50", with the letter case
            // kept as read.
            _Currency = Text.Substring(0, 3);
            _Value = Text.Substring(3, Text.Length - 3);
        }

        public string Value
        {
            get { return _Value; }

            set
            {
                if (!IsValidValue(value))
                    throw new System.ArgumentException("Value is numeric string can contain '.'");

                _Value = value;
            }
        }

        public string Currency
        {
            get { return _Currency; }

            set
            {
                if (!IsValidCurrency(value))
                    throw new System.ArgumentException("Currency must be 3 letters");

                // Letters are already checked, so "usd" is stored as "USD".
                _Currency = value.ToUpper();
            }
        }

        /// <summary>
        /// Three currency characters plus one more, so value "12.50" gives 9 while ToString yields
        /// 8 characters.
        /// </summary>
        public int Length { get { return _Value.Length + 4; } }

        public override string ToString()
        {
            return _Currency + _Value;
        }

        public bool IsValid
        {
            get { if (IsValidValue(_Value) && IsValidCurrency(_Currency)) return true; return false; }
        }

        public static bool IsValidCurrency(string Currency)
        {
            // A null code, as a price read from too short a text has, is not valid.
            if (Currency == null || Currency.Length != 3)
                return false;

            foreach (char c in Currency)
                if (!char.IsLetter(c))
                    return false;

            return true;
        }

        public static bool IsValidValue(string Value)
        {
            // An empty string passes, and several dots are accepted, e.g. "1..2". Null does not.
            if (Value == null)
                return false;

            foreach (char c in Value)
                if (!char.IsDigit(c) && c != '.')
                    return false;

            return true;
        }
    }
}
