namespace CMDB.UpdateRT
{
	using System;

	/// <summary>
	///  Range members for threshold min and max
	/// </summary>
	#region ThresholdRangeValues

	public class ThresholdRangeValues
	{
		public ThresholdRangeValues ()
		{
		}

		public float MaxRT
		{
			get
			{
				// There is no upper limit for retention-time thresholds; only negative values fall
				// outside the range.
				return ( float.MaxValue );
			}
		}


		public float MinRT
		{
			get
			{
				return ( 0.0f );
			}
		}
	}
	#endregion
}
