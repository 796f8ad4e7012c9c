/*
 * Holds the scope key. It is const because the Handler attributes take it as an argument.
 */
namespace TelvoNix.Ambassador;

public class ModuleConstants
{
    public const string SCOPE = "ambassador";
}
