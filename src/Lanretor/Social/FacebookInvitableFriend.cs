/*
 * One invitable friend as read from the friends response: ID and name.
 */
namespace Lanretor.Social
{
    public class FacebookInvitableFriend
    {
        public string id;
        public string name;
    }
}
