/*
 * Shared model helpers: an alarm item whose image path comes from its picture number and the entry
 * assembly's folder, a deep copy by JSON round trip, and one process-wide string event.
 */
using System.IO;
using Newtonsoft.Json;
using Prism.Events;

namespace Configuratore_XC3.Model.Common
{
    public class ItemDeviceAlarm 
    {     
        public int PictureID { get; set; }
        public string Name { get; set; }
        public string PictureString
        {
            get
            {
                // PictureID 7 gives the entry assembly's folder followed by \Images\7.png; whether
                // that file exists is not checked.
                return GenericUtility.getCurrentPath() + @"\Images\" + PictureID.ToString() + ".png";
            }
        }
    }

    public static class Cloner
    {
        public static T CloneJson<T>(this T source)
        {
            if (source == null)
            {
                return default(T);
            }
            else
            {
                // Replace makes deserialization build fresh collections instead of filling those a
                // constructor already created, so such lists are not doubled in the copy.
                var settings = new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace };
                return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(source), settings);
            }
        }
    }

    class Filters : PubSubEvent<string>
    {
        public static readonly EventAggregator _eventAggregator;
        public static readonly Filters _event;


        /// <summary>
        /// Runs once, so Instance always returns this single event from one private aggregator.
        /// </summary>
        static Filters()
        {
            _eventAggregator = new EventAggregator();
            _event = _eventAggregator.GetEvent<Filters>();
        }

        public static Filters Instance
        {
            get
            {
                return _event;
            }
        }
    }


    public static class GenericUtility
    {
        public static string getCurrentPath()
        {
            return Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location);
        }
    }
}
