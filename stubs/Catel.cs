// Stand-in for Catel: DataObjectBase with its property bag, serialization and Log, and the
// DataWindow that AuthenticationWindow derives from. Only the members this library calls.
[assembly: System.Windows.Markup.XmlnsDefinition("http://catel.codeplex.com", "Catel.Windows")]

namespace Catel.Data
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    public class PropertyData
    {
        internal PropertyData(string name, object defaultValue)
        {
            Name = name;
            DefaultValue = defaultValue;
        }

        public string Name { get; private set; }

        public object DefaultValue { get; private set; }
    }

    [Serializable]
    public abstract class DataObjectBase<T> : ISerializable
    {
        protected static readonly Logging.Log Log = new Logging.Log();

        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        protected DataObjectBase()
        {
        }

        protected DataObjectBase(SerializationInfo info, StreamingContext context)
        {
            foreach (var entry in info)
            {
                _values[entry.Name] = entry.Value;
            }
        }

        protected static PropertyData RegisterProperty(string name, Type type, object defaultValue)
        {
            return new PropertyData(name, defaultValue);
        }

        protected TValue GetValue<TValue>(PropertyData property)
        {
            object value;
            return (TValue)(_values.TryGetValue(property.Name, out value) ? value : property.DefaultValue);
        }

        protected void SetValue(PropertyData property, object value)
        {
            _values[property.Name] = value;
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            foreach (var pair in _values)
            {
                info.AddValue(pair.Key, pair.Value);
            }
        }
    }
}

namespace Catel.Logging
{
    using System;

    public class Log
    {
        public void Error(Exception ex, string message = null)
        {
            Console.Error.WriteLine(message == null ? ex.ToString() : message + ": " + ex);
        }
    }
}

namespace Catel.Windows
{
    public enum DataWindowMode
    {
        Custom
    }

    public class DataWindow : System.Windows.Window
    {
        public DataWindow(DataWindowMode mode)
        {
        }
    }
}
