/*
 * Base for data models that tell bound listeners when a property changes. Property setters in
 * derived classes call SetProperty, which stores the new value and raises PropertyChanged through
 * RaisePropertyChanged when the value differs or a forced notification is asked for. The calling
 * member's name fills in the property name automatically, and disposal comes from the shared base
 * class.
 */
using MiroMex.Core;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace MiroMex.DataModel
{
    public abstract class DataModelBase : FENREVIAClassBase, INotifyPropertyChanged
    {
        #region - Event Handlers -

        /// <summary>
        /// 値が変更された
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region - Methods -

        /// <summary>
        /// 値が変更されたことを通知
        /// </summary>
        /// <param name="propertyName"></param>
        protected virtual void RaisePropertyChanged(string propertyName)
        {

            // With no subscribers the event is null, so nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
            
        }


        /// <summary>
        /// Test Support
        /// </summary>
        /// <param name="propertyName"></param>
        public void ExecuteRaisePropertyChanged(string propertyName)
        {
            RaisePropertyChanged(propertyName);
        }

        /// <summary>
        /// 値をセットする
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="property"></param>
        /// <param name="newValue"></param>
        /// <param name="isForceRiseChanged">値が変わらなくても、強制的に変更通知を発生したい場合はtrue</param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        protected bool SetProperty<T>(ref T property, T newValue, bool isForceRiseChanged = false, [CallerMemberName] string propertyName = "")
        {
            // Uses object.Equals, so two nulls count as equal and reference types compare through
            // their Equals override; for example, setting 5 over 5 gives false and no event unless
            // forced.
            var isChangedValue = object.Equals(property, newValue).Equals(false);

            // The field is overwritten even when the values are equal, so the return value only
            // reports whether they differed.
            property = newValue;

            if (isForceRiseChanged || isChangedValue)
            {
                RaisePropertyChanged(propertyName);
            }

            // Callers can use this result to run follow-up work only on real changes.
            return isChangedValue;
        }

        /// <summary>
        /// 値をセットする
        /// ValidationでTrueを返した場合のみ、値をアップデートする
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="property"></param>
        /// <param name="newValue"></param>
        /// <param name="validation"></param>
        /// <param name="isForceRiseChanged"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        protected bool SetProperty<T>(ref T property, T newValue, Func<T, T> validation, bool isForceRiseChanged = false, [CallerMemberName] string propertyName = "")
        {

            if (validation != null && object.Equals(newValue, true))
            {
                if (validation(newValue).Equals(true) == false)
                {
                    // A rejected value leaves the field unchanged and raises no notification.
                    return false;
                }
            }

            var isChangedValue = object.Equals(property, newValue).Equals(false);
            property = newValue;


            if (isForceRiseChanged || isChangedValue)
            {
                Action riseChanged = () => RaisePropertyChanged(propertyName);

                riseChanged();
            }

            return isChangedValue;
        }
        #endregion
    }
}
