/*
 * Tag format choices, ID3, ASF or both, plus exception severities from warning to error.
 */
namespace Tags
{
	public enum TagListTypes
	{
		ID3
		,ASF
		,Both
	}

	public enum TagTypes
	{
		ID3
		,ASF
	}

	public enum ExceptionLevels
	{
		Warning
		,Repaired
		,Error  
	}
}
