/*
 * Fixed retention-time bounds: MinRT is zero and MaxRT is float.MaxValue.
 */
namespace CMDB.UpdateRT
{
    public class RangeValues
    {
        public RangeValues()
        {

        }

        public float MaxRT
        { get { return float.MaxValue; } }

        public float MinRT
        { get { return 0.0f; } }
    }
}
