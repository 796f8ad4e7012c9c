using Android.OS;
using Newtonsoft.Json.Linq;
using System.Linq;

namespace BrateVik.Mobile.Core.Droid.Services
{
    public partial class FirebaseService
    {
        /// <summary>
        /// Puts one JSON value into the bundle by its type: text, whole and decimal numbers,
        /// booleans, objects as nested bundles and arrays of objects as bundle arrays; null is left
        /// out and anything else is put as its text.
        /// </summary>
        private void ReadParameters(ref Bundle bundle, string name, JToken value)
        {
            switch (value?.Type)
            {
                case null:
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return;
                case JTokenType.String:
                    bundle.PutString(name, (string)value);
                    return;
                case JTokenType.Integer:
                    bundle.PutLong(name, (long)value);
                    return;
                case JTokenType.Float:
                    bundle.PutDouble(name, (double)value);
                    return;
                case JTokenType.Boolean:
                    bundle.PutBoolean(name, (bool)value);
                    return;
                case JTokenType.Object:
                    bundle.PutBundle(name, ReadParameters(value));
                    return;
                case JTokenType.Array:
                    bundle.PutParcelableArray(name, value.Select(x => (IParcelable)ReadParameters(x)).ToArray());
                    return;
                default:
                    bundle.PutString(name, value.ToString());
                    return;
            }
        }
    }
}
