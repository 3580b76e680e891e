/*
 * Base for chart models that adds an untyped Key and a reflection-based copy of public properties.
 */
using System;
using System.Reflection;

namespace RenvoLor.Charts.Models
{
    public class SynchronousObject: NotificationObject, ICloneable
    {
        public object Key { get; set; }

        /// <summary>
        /// 创建一个新对象，该对象是当前实例的副本。该方法只能实现属性级的值赋值，引用类型默认处理为拷贝地址，如果要完全拷贝，请自行重构完善。
        /// </summary>
        /// <returns></returns>
        public virtual object Clone()
        {
            Type type = this.GetType();
            // The runtime type needs a public parameterless constructor, otherwise this throws.
            object o = Activator.CreateInstance(type);  //创建同类型的新实例 
            PropertyInfo[] properties = type.GetProperties();
            foreach (PropertyInfo p in properties)
            {
                // The copy's Key is left null.
                if (p.Name == "Key")
                    continue;
                object value = p.GetValue(this, null);
                // Read-only properties are read but not set, so they keep their default values in
                // the copy.
                if (p.CanWrite)
                {
                    p.SetValue(o, value, null);
                }
            }
            return o;
        }
    }
}
