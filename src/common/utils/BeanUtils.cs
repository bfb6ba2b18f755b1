/*
 * Copies public property values from one object to another by matching names through reflection.
 * Null values and properties marked IgnoreCopy are skipped.
 */
using System;
using ValriRa.common.annotation;

namespace ValriRa.common.utils
{
    public class BeanUtils
    {
        public static void CopyProperties(object source, object target)
        {
            // If either object is null, nothing is copied.
            if (source == null || target == null) return;
            var sourceType = source.GetType();
            var targetType = target.GetType();
            var sourcePropertyInfoArr = sourceType.GetProperties();
            
            foreach (var sourcePropertyInfo in sourcePropertyInfoArr)
            {
                try
                {
                    var fieldValue = sourcePropertyInfo.GetValue(source, null);
                    // A null source value is skipped, so the target keeps whatever it already
                    // held.
                    if (fieldValue == null) continue;

                    var isIgnore = false;

                    var customAttributeArr = sourcePropertyInfo.GetCustomAttributes(false);
                    foreach (var customAttribute in customAttributeArr)
                    {
                        if (customAttribute is IgnoreCopy)
                        {
                            isIgnore = true;
                            break;
                        }
                    }

                    if (isIgnore) continue;

                    var targetPropertyInfo = targetType.GetProperty(sourcePropertyInfo.Name);

                    // Source and target may be different types; a source property with no
                    // same-named target property is skipped. Any exception, such as a type
                    // mismatch or a property with no setter, is swallowed and the loop moves on to
                    // the next property.
                    if (targetPropertyInfo != null) targetPropertyInfo.SetValue(target, fieldValue);
                }
                catch (Exception)
                {
                    //ignore
                }
            }
        }
    }
}
