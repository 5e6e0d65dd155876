/*
 * Checks two optional text inputs, a port number and a host name. Each check returns an empty
 * string when the value passes or is empty, and otherwise a localized error message from the
 * resources.
 */
using System;
using InitializationTool.src.logger;
using System.Net;

namespace InitializationTool.src
{
    class InputChecker
    {
        /// <summary>
        /// CCMポート番号の入力チェック
        /// </summary>
        /// <param name="value"></param>
        /// <param name="portCount"></param>
        /// <returns></returns>
        public static string InputCheckPortNumber(string value, int portCount)
        {
            string message = "";

            // 入力必須にしない。

            // 1024 - 65435
            var btoplimit = 1024;
            var etoplimit = 65435;

            if (value != "")
            {
                int vInt = 0;
                // Non-numeric text and numbers too large for int, such as "99999999999", fail
                // TryParse and get the non-numeric message instead of the range message; a null
                // value also lands there.
                if (int.TryParse(value, out vInt))
                {
                    // Both bounds are inclusive, so 1024 and 65435 pass while 1023 and 65436 are
                    // rejected.
                    if (vInt < btoplimit || etoplimit < vInt)
                    {
                        // The result is the resource prefix followed by the range, giving the
                        // prefix plus "1024 to 65435.".
                        message = Properties.Resources.ErrorMsgPortNumberLimit +
                            btoplimit.ToString() + " to " + etoplimit.ToString() + ".";
                    }
                }
                else
                {
                    message = Properties.Resources.ErrorMsgInvalidNum;
                }
            }

            return message;
        }


        /// <summary>
        /// 登録HOST名の入力チェック
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string InputCheckHostName(string value)
        {
            string message = "";

            // 入力必須にしない。

            if (value != "")
            {
                try
                {
                    //入力値の判定
                    var inputHost = Uri.CheckHostName(value);

                    //不適切なホスト名は弾く
                    if (inputHost != UriHostNameType.Dns)
                    {
                        // Only the Dns type passes without further checks; IPv4 and IPv6 are
                        // checked again below, and every other type is rejected.
                        if (inputHost == UriHostNameType.IPv4 ||
                            inputHost == UriHostNameType.IPv6)
                        {
                            //IPアドレス以外はNG
                            IPAddress ipaddress = null;
                            if (!IPAddress.TryParse(value, out ipaddress))
                            {
                                throw new FormatException();
                            }

                            //IPにもかかわらず文字列0.0.0.0はNG
                            if (value == "0.0.0.0")
                            {
                                // The comparison is on the raw text, so it rejects only that exact
                                // string.
                                throw new FormatException();
                            }
                        }
                        else
                        {
                            throw new FormatException();
                        }
                    }
                }
                catch (Exception)
                {
                    // Each rejection throws FormatException so that this one handler sets the
                    // message; any other exception raised by the checks also ends here.
                    message = Properties.Resources.ErrorMsgHostnameInvalid;
                }
            }

            return message;
        }
    }
}
