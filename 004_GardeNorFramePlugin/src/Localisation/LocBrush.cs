/*
 * Turns a localized resource into a WPF brush. The base extension looks the key up, and a string
 * result is parsed with BrushConverter, both on first evaluation and whenever HandleNewValue
 * re-resolves the value.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Markup;

namespace GardeNor.Frame.Plugin.Localisation
{
  [MarkupExtensionReturnType(typeof(Brush))]
  public class LocBrush : LocalizeExtension
  {
    public LocBrush()
    {}

    public LocBrush(string key)
        : base(key)
    { }
  
    public override object ProvideValue(IServiceProvider serviceProvider)
    {
      object returnObj = base.ProvideValue(serviceProvider);

      if (returnObj == null) return null;
      var obj = returnObj as LocalizeExtension;
      // An extension object returned by the base is passed back unconverted. Only other values
      // reach the type check below.
      if(!ReferenceEquals(obj, null)) return returnObj;

      // Only an exact string result is converted. Any other type raises NotSupportedException.
      if(returnObj.GetType() == typeof(string))
        return FormatOutput(returnObj);
      else throw new NotSupportedException(string.Format("ResourceKey '{0}' returns '{1}' which is not type of System.Drawing.Bitmap", Key, returnObj.GetType().FullName));
    }

    protected override void HandleNewValue() { 
      // Re-reads the key for the forced or current culture. A non-string result fails the cast on
      // the next line.
      object returnObj = LocalizeDictionary.Instance.GetLocizedObject<object>(Assembly, Dict, Key, GetForcedCultureOrDefault());
      SetNewValue(new BrushConverter().ConvertFromString((string)returnObj)); 
    }

    protected override object FormatOutput(object input)
    {
      return new BrushConverter().ConvertFromString((string)input);
    }
  }
}
