using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Reflection;

namespace ValraTo.Resources
{
    /// <summary>
    /// A custom class for handling distribution of translation strings.
    /// 
    /// This class dynamically creates properties from imported strings that come from json.
    /// </summary>
	public class I18nStrings : DynamicObject
	{
        private static readonly Dictionary<string, Object> _dynamicProperties = new Dictionary<string, Object>();

        /// <summary>
        /// Initialize strings.
        /// </summary>
        public I18nStrings()
        {
            foreach (PropertyInfo prop in typeof(Strings).GetProperties())
            {
                if (_dynamicProperties.ContainsKey(prop.Name))
                {
                    _dynamicProperties[prop.Name] = prop.GetValue(null);
                }
                else
                {
                    _dynamicProperties.Add(prop.Name, prop.GetValue(null));
                }
            }
        }

        /// <summary>
        /// Get the requested string.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public Object GetValue(string name)
        {
            object val = null;
            _dynamicProperties.TryGetValue(name, out val);
            return val;
        }

        /// <summary>
        /// Set a string in the I18n array.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public void SetValue(string name, Object value)
        {
            if(_dynamicProperties.ContainsKey(name))
            {
                _dynamicProperties[name] = value;
            }
            else
            {
                _dynamicProperties.Add(name, value);
            }
        }

        /// <summary>
        /// Fetch array of strings names from I18nStrings.
        /// </summary>
        /// <returns></returns>
        public override IEnumerable<string> GetDynamicMemberNames()
        {
            return _dynamicProperties.Keys;
        }

        /// <summary>
        /// Set a string.
        /// </summary>
        /// <param name="binder"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            if (_dynamicProperties.ContainsKey(binder.Name))
            {
                _dynamicProperties[binder.Name] = value;
            }
            else 
            {
                _dynamicProperties.Add(binder.Name, value); 
            }

            return true;
        }

        /// <summary>
        /// Get string.
        /// </summary>
        /// <param name="binder"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            return _dynamicProperties.TryGetValue(binder.Name, out result);
        }
    }
}
