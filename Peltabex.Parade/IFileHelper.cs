/*
 * Turns a file name into a full local file path.
 */
namespace Peltabex.Parade
{
    public interface IFileHelper
    {
        string GetLocalFilePath(string filename);
    }
}
