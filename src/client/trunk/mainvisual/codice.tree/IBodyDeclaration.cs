/*
 * Member whose body text can be both read and replaced.
 */
namespace Codice.Tree
{
    public interface IBodyDeclaration
    {
        string Body { get; set; }
    }
}
