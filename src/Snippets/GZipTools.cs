/*
 * Declares an empty interface and an empty class that implements it.
 */
namespace Snippets
{
	public interface IGZipTools
	{
	}

	public class ImplGZipTools : IGZipTools
	{
	}
}
