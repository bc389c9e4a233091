/*
 * An empty class in the Api namespace; it declares no members.
 */
namespace Api
{
    public class Profissoes
    {
    }
}
