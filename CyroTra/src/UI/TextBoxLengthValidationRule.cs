/*
 * WPF validation rule that checks a bound text's length against MinLength and MaxLength.
 */
using System.Globalization;
using System.Windows.Controls;

namespace CyroTra.UI
{
    public class TextBoxLengthValidationRule : ValidationRule
    {
        public int MinLength { get; set; } = 1;
        public int MaxLength { get; set; }

        public string EmptyErrorTip { get; set; } = "文本内容不能为空";
        public string LengthErrorTip { get; set; } = "文本长度受限，长度范围: {0}-{1}";

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string text = value as string;
            // Non-string values count as empty too, since the as-cast yields null for them.
            if (string.IsNullOrEmpty(text))
            {
                return new ValidationResult(false, EmptyErrorTip);
            }
            int textLength = text.Length;

            // Both length failures share one message, e.g. MinLength 1 and MaxLength 50 give the
            // range 1-50; with the default MaxLength 0 it reads 1-0.
            string strErr = string.Format(LengthErrorTip, MinLength, MaxLength);

            // A MaxLength of zero or less turns off the upper bound.
            if (MaxLength > 0 && textLength > MaxLength)
            {
                return new ValidationResult(false, strErr);
            }

            if (textLength < MinLength)
            {
                return new ValidationResult(false, strErr);
            }
            return ValidationResult.ValidResult;
        }
    }
}
