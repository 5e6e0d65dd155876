/*
 * Picks out of the given device names those that contain a key suffix, and turns them into
 * index/display-name pairs for drop-down lists, keeping at most two per direction. The constructor
 * asks RegistryControl for mono device names; if the key contains one, every entry gets a fixed
 * headset label instead of its stripped name. GetDeviceCount fills the input and output lists and
 * caches the input count. Later calls return that cached count without reading the arrays again.
 * GetDeviceName then looks up a display name by its index string.
 */
using InitializationTool.src.control;
using System;
using System.Collections.Generic;
using System.Linq;

namespace InitializationTool.src.page.filter
{
    public class DeviceNameFilter
    { 
        private string key_ { get; set; }
        /// <summary>
        /// Cached input-device count. A nonzero value means the lists are already built.
        /// </summary>
        public int count_ { get; private set; }
        public List<KeyValuePair<string, string>> input_device_name_ { get; private set; }
        public List<KeyValuePair<string, string>> output_device_name_ { get; private set; }
        public bool is_mono_ { get; set; }

        private static readonly string io_display_name = "Headset 1-CH";

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="key"></param>
        public DeviceNameFilter(string key)
        {
            key_ = key;
            count_ = 0;
            input_device_name_ = new List<KeyValuePair<string, string>>();
            output_device_name_ = new List<KeyValuePair<string, string>>();
            is_mono_ = false;
            checkIsMono();
        }

        /// <summary>
        /// Blackfaceのデバイス名を返却
        /// </summary>
        public string GetKey()
        {
            // Strips the bracket wrapping from the key, e.g. " (A)" becomes "A".
            return key_.Replace(" (", "").Replace(")", "");
        }

        /// <summary>
        ///  指定したキーが含まれるリストから名前を取得
        /// </summary>
        /// <param name="index"></param>
        /// <param name="list"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool GetDeviceName(string index, List<KeyValuePair<string, string>> list, ref string name)
        {
            bool ret = false;
            // The first entry whose key equals index wins. When none matches, name is left as it
            // was and false is returned.
            foreach (var item in list)
            {
                if (item.Key != index) continue;
                
                name = item.Value;
                ret = true;
                break;
            }
            return ret;
        }

        /// <summary>
        /// 指定キーを含むデバイス数を取得(各最大2個ずつ)
        /// </summary>
        /// <returns></returns>
        public int GetDeviceCount(ref ValueType[] input_device_name, ref ValueType[] output_device_name)
        {
            //デバイス複数出力対応にとりあえず対応
            if (count_ != 0) return count_;

            // A count of 0 is worked out again, from empty lists.
            input_device_name_.Clear();
            output_device_name_.Clear();

            //デバイス名取得
            createDeviceNameList(input_device_name, input_device_name_);
            createDeviceNameList(output_device_name, output_device_name_);           

            //プルダウンが表示できる限界値を超えた場合は
            //　大体の場合は二重登録されているためblack性　red性順で調整する。
            //　片方にしかない場合は消さない(どっちかのみ使われる可能性があるため)
            if (input_device_name_.Count > max_device_cnt_)
            {
                // Drops entries from the front so that the last max_device_cnt_ remain. For
                // example, three entries with indexes 0, 1 and 2 keep 1 and 2, which after the
                // reversal below read 2 then 1.
                input_device_name_.RemoveRange(0, input_device_name_.Count - max_device_cnt_);
            }
            if (output_device_name_.Count > max_device_cnt_)
            {
                output_device_name_.RemoveRange(0, output_device_name_.Count - max_device_cnt_);
            }

            //リストを反転
            input_device_name_.Reverse();
            output_device_name_.Reverse();

            // Only the input count is cached and returned; the output list may hold a different
            // number of entries.
            count_ = input_device_name_.Count;

            return count_;
        }

        /// <summary>
        /// リスト化(表示するにはRedfaceの名前だけでいいため消す)
        /// </summary>
        private void createDeviceNameList(ValueType[] original, List<KeyValuePair<string, string>> dst)
        {
            int count = 0;
            for (int i = 0; i < original.Length; ++i)
            {
                // Each element must be a boxed KeyValuePair<string, bool> of name and enabled
                // flag; any other type throws InvalidCastException.
                string name = ((KeyValuePair<string, bool>)original.ElementAt(i)).Key;
                if (!name.Contains(key_)) continue;
                bool value = ((KeyValuePair<string, bool>)original.ElementAt(i)).Value;

                // count advances for every matching name, enabled or not, so a stored index is the
                // entry's position among all matching names. For example, matches that are
                // disabled, enabled, enabled give indexes 1 and 2.
                addDeviceName(dst, name, count, value);
                ++count;
            }
        }

        private void addDeviceName(List<KeyValuePair<string, string>> list, string name, int index, bool enable)
        {
            if (!enable) return;

            if (is_mono_)
            {
                // In mono mode every entry shows io_display_name instead of its own device name.
                list.Add(new KeyValuePair<string, string>(index.ToString(), io_display_name));
                return;
            }

            // Otherwise the key is cut out of the name, e.g. "Mic (A)" with key " (A)" shows as
            // "Mic".
            string device_name = name.Replace(key_, "");
            list.Add(new KeyValuePair<string, string>(index.ToString(), device_name));
        }

        /// <summary>
        /// monoデバイスかチェック
        /// </summary>
        private void checkIsMono()
        {
            //monoを取得
            string[] mono_device_names = RegistryControl.Instance.GetMonoDeviceName();

            //存在しない場合は何もしない
            if (mono_device_names == null ||
                mono_device_names.Length == 0)
            {
                return;
            }

            foreach (string name in mono_device_names)
            {
                // Matches when a mono name is a substring of the key. The first match sets
                // is_mono_ and ends the search.
                if (key_.Contains(name))
                {
                    is_mono_ = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Per-list limit applied in GetDeviceCount.
        /// </summary>
        public readonly int max_device_cnt_ = 2;
    }
}
