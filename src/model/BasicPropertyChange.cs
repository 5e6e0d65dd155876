/*
 * Base class for bindable models that supplies property-change and data-error notification for
 * WPF. Errors are stored per property name as a set of distinct messages. Adding a new message, or
 * removing a property's whole set, raises ErrorsChanged. UpdateValidationError turns a validator's
 * result into one of these two actions: an empty string removes the set and any other text adds
 * it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace InitializationTool.src.model
{
    public class BasicPropertyChange : INotifyPropertyChanged,INotifyDataErrorInfo
    {
        #region ０．是非、プロパティ変更通知
        //プロパティ通知コールバック
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void RaisePropertyChanged(String propertyName)
        {
            // Copying the handler to a local keeps the null check and the call on the same
            // delegate, even if a subscriber detaches in between.
            var eventHandler = PropertyChanged;
            if (eventHandler != null)
            {
                eventHandler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region １．是非、エラー処理
        protected bool AddError(String PropertyName, String ErrorText)
        {
            if (string.IsNullOrEmpty(PropertyName))
            {
                // Null and empty names are both rejected, and the exception message is the
                // rejected value itself.
                throw new ArgumentException(PropertyName);
            }
            if (string.IsNullOrEmpty(ErrorText))
            {
                throw new ArgumentException(ErrorText);
            }

            if (!Errors.ContainsKey(PropertyName))
            {
                Errors[PropertyName] = new HashSet<string>();
            }

            // HashSet.Add returns false for a message already recorded, so a duplicate neither
            // grows the set nor raises ErrorsChanged.
            var ret = Errors[PropertyName].Add(ErrorText);

            if (ret)
            {
                RaiseErrorsChanged(PropertyName);
            }

            return ret;
        }

        protected bool ResetError(String PropertyName)
        {
            if (string.IsNullOrEmpty(PropertyName))
            {
                throw new ArgumentException(PropertyName);
            }

            // Drops every message for the property at once; for a property with no entry it
            // returns false and raises nothing.
            var ret = Errors.Remove(PropertyName);

            if (ret)
            {
                RaiseErrorsChanged(PropertyName);
            }

            return ret;
        }

        // エラーは必ずしも入力チェックではない
        private Dictionary<string, HashSet<string>> Errors = new Dictionary<string, HashSet<string>>();

        #region INotifyDataErrorInfo
        public IEnumerable GetErrors(string propertyName)
        {
            return GetErrorsG(propertyName);
        }

        public IEnumerable<string> GetErrorsG(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                // A null or empty name flattens the messages of all properties into one read-only
                // snapshot list.
                return Errors.Values.SelectMany(p => p).ToList().AsReadOnly();
            }

            if (Errors.ContainsKey(propertyName))
            {
                return Errors[propertyName].ToList().AsReadOnly();
            }

            return Enumerable.Empty<string>();
        }

        public bool HasErrors
        {
            // An entry exists only after AddError has stored a non-empty message, and ResetError
            // removes the entry instead of emptying it, so any entry means at least one error.
            get { return Errors.Values.Any(x => x != null); }    //Ver2.2.0
        }

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        private void RaiseErrorsChanged(string propertyName)
        {
            if (ErrorsChanged != null)
            {
                ErrorsChanged(this, new DataErrorsChangedEventArgs(propertyName));
            }
        }
        #endregion
        #endregion

        protected void UpdateValidationError(string propertyName, string errorMsg)
        {
            // Only the empty string counts as valid; a null message reaches AddError, which throws
            // ArgumentException.
            if (errorMsg == "")
            {
                ResetError(propertyName);
            }
            else
            {
                AddError(propertyName, errorMsg);
            }
        }

        protected void ReNotifyPropertyError(string propertyName)
        {
            var errors = GetErrorsG(propertyName).ToList();
            if (errors.Count > 0)
            {
                var error = errors[0];
                // Clearing and then re-adding raises ErrorsChanged twice, which makes bound
                // controls refresh an unchanged error. Only the first message in set order
                // survives, and any other messages for the property are dropped.
                UpdateValidationError(propertyName, "");
                UpdateValidationError(propertyName, error);
            }
        }
    }
}
