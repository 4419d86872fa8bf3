using System;
using System.Globalization;
using System.Windows;
using System.Windows.Markup;

namespace GardeNor.Frame.Plugin.Localisation
{
    /// <summary>
    /// Markup extension that gives the resource named "[Assembly:]Dict:Key" and sets it anew on its
    /// target when the culture changes.
    /// </summary>
    [MarkupExtensionReturnType(typeof(object))]
    public class LocalizeExtension : MarkupExtension, IWeakEventListener
    {
        private WeakReference targetObject;
        private DependencyProperty targetProperty;

        public LocalizeExtension()
        {
        }

        public LocalizeExtension(string key)
        {
            string[] parts = (key ?? string.Empty).Split(':');
            Key = parts[parts.Length - 1];
            if (parts.Length > 1)
                Dict = parts[parts.Length - 2];
            if (parts.Length > 2)
                Assembly = parts[parts.Length - 3];
        }

        public string Key { get; set; }

        public string Dict { get; set; }

        public string Assembly { get; set; }

        /// <summary>
        /// Name of a culture that overrides LocalizeDictionary.Instance.Culture for this extension.
        /// </summary>
        public string ForceCulture { get; set; }

        protected CultureInfo GetForcedCultureOrDefault()
        {
            return string.IsNullOrEmpty(ForceCulture) ? LocalizeDictionary.Instance.Culture : CultureInfo.GetCultureInfo(ForceCulture);
        }

        /// <summary>
        /// Returns the formatted resource; for a target that is no DependencyObject (a template or a
        /// style setter) it returns the extension itself, which WPF then provides per instance.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var target = serviceProvider == null ? null : serviceProvider.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
            if (target != null && target.TargetObject != null)
            {
                if (!(target.TargetObject is DependencyObject))
                    return this;

                targetObject = new WeakReference(target.TargetObject);
                targetProperty = target.TargetProperty as DependencyProperty;
                CultureChangedEventManager.AddListener(LocalizeDictionary.Instance, this);
            }

            return FormatOutput(LocalizeDictionary.Instance.GetLocizedObject<object>(Assembly, Dict, Key, GetForcedCultureOrDefault()));
        }

        /// <summary>
        /// Sets the text on the property of the target in code, and anew when the culture changes,
        /// as the markup use does.
        /// </summary>
        public void SetBinding(DependencyObject target, DependencyProperty property)
        {
            targetObject = new WeakReference(target);
            targetProperty = property;
            CultureChangedEventManager.AddListener(LocalizeDictionary.Instance, this);
            HandleNewValue();
        }

        protected virtual object FormatOutput(object input)
        {
            return input;
        }

        protected virtual void HandleNewValue()
        {
            SetNewValue(FormatOutput(LocalizeDictionary.Instance.GetLocizedObject<object>(Assembly, Dict, Key, GetForcedCultureOrDefault())));
        }

        /// <summary>
        /// Sets the value on the target property, if the target still lives.
        /// </summary>
        protected void SetNewValue(object value)
        {
            var target = targetObject == null ? null : targetObject.Target as DependencyObject;
            if (target != null && targetProperty != null)
                target.SetValue(targetProperty, value);
        }

        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType != typeof(CultureChangedEventManager))
                return false;

            HandleNewValue();
            return true;
        }
    }
}
