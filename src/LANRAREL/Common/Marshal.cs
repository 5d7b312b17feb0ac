/*
 * Wire contract: both methods return the stream so calls can chain.
 */
namespace LANRAREL.Common
{
    public interface Marshal
    {
        OctetsStream marshal(OctetsStream os);
        OctetsStream unmarshal(OctetsStream os);
    }
}
