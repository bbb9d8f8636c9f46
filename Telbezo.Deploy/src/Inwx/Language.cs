/*
 * Two language codes; EN, the first member, is the zero default.
 */
namespace Telbezo.Deploy.Inwx;

public enum Language
{
    EN,
    DE
}
