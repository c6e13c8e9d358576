/*
 * Names two authentication modes, standalone and domain, with fixed numeric values.
 */
namespace ZenvoVo
{
    public enum AuthenticationMode
    {
        StandAlone = 0,
        Domain = 1
    }
}
