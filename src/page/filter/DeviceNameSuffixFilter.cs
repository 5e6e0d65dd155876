/*
 * Collects the distinct trailing " (...)" suffixes of the given device names, in first-seen order.
 * It then keeps only those suffixes that contain one of the names a page supports. A null device
 * array gives an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace InitializationTool.src.page.filter
{
    /// <summary>
    /// Page毎にサフィックスが違うハードが接続時に使用するクラス
    /// </summary>
    public class DeviceNameSuffixFilter
    {
        public List<string> GetSupportSuffix(ValueType[] device_name, string[] support_device_name)
        {
            List<string> get_device_name_list = new List<string>();
            List<string> ret_device_name_list;

            if (device_name == null) return get_device_name_list;

            //サフィックスのリストを取得
            for (int i = 0; i < device_name.Length; ++i)
            {
                string name = ((KeyValuePair<string, bool>)device_name.ElementAt(i)).Key;

                //" ("から後ろを
                int index = name.LastIndexOf(" (");
                // Takes everything from the last " (" to the end, e.g. "Mic (A)" gives " (A)".
                // Each name must contain " ("; otherwise index is -1 and Substring throws
                // ArgumentOutOfRangeException.
                string suffix = name.Substring(index, name.Length - index);

                //既に登録済みの場合はリストに追加しない
                if (get_device_name_list.Contains(suffix)) continue;

                get_device_name_list.Add(suffix);
            }

            //対象ページで使用するサフィックスのみリスト化
            ret_device_name_list = new List<string>();
            foreach (string key in get_device_name_list)
            {
                foreach (string target_page_name in support_device_name)
                {
                    // This is a substring match. The break adds each suffix at most once, even
                    // when several supported names match it.
                    if (key.Contains(target_page_name))
                    {
                        ret_device_name_list.Add(key);
                        break;
                    }
                }
            }

            return ret_device_name_list;
        }
    }
}
