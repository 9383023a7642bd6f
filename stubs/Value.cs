// Stand-in for the equipment framework's value type (Cimetrix.Value): holds one value.
namespace Cimetrix.Value
{
    public class CxValue
    {
        private readonly object mValue;

        public CxValue(object value)
        {
            mValue = value;
        }

        public object GetValue()
        {
            return mValue;
        }
    }
}
