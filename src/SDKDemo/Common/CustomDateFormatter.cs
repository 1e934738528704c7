/*
 * Formats date-like values during string formatting. GetFormat returns this object when an
 * ICustomFormatter is requested. Format then tries to read the argument's text as a date and
 * rewrites it according to an "L" or "S" code.
 */
using System;

namespace Elrotix.API.QH360.SDK.Common
{
    /// <summary>
    /// 时间格式化类
    /// </summary>
    internal class CustomDateFormatter : System.IFormatProvider, System.ICustomFormatter
    {
        public object GetFormat(System.Type formatType)
        {
            if (formatType == typeof(System.ICustomFormatter))
                /*返回格式化方法, 为了成功调用, 该类必须要继承ICustomFormatter接口*/
                return this;
            else
                return null;
        }//GetFormat


        public string Format(string format, object arg, System.IFormatProvider formatProvider)
        {
            string sResult = arg.ToString();
            DateTime dt;
            // Any argument whose text parses as a date is handled, not only DateTime values.
            bool IsDate = DateTime.TryParse(sResult, out dt);

            if (IsDate)
            {
                if (!string.IsNullOrEmpty(format))
                {
                    format = format.ToUpper();
                    // Codes are case-insensitive after ToUpper. An empty format or any other code
                    // leaves the plain ToString text.
                    switch (format)
                    {
                        case "L":
                            sResult = dt.ToString("yyyy-MM-dd HH:mm:ss");
                            break;
                        case "S":
                            sResult = dt.ToString("yyyy-MM-dd");
                            break;
                    }
                }
            }

            return sResult;
        }//Format


    }

}
