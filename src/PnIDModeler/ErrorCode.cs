/*
 * Names three numeric error codes, each with an explicitly set value.
 */
namespace PnIDModeler
{
	public enum ErrorCode
	{
		NotAuthorizedProject		= 107,
		InternalServerError			= 500,
		ProjectNotFound				= 404
	}
}
