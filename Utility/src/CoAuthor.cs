/*
 * Holds one co-author entry, naming the person either by numeric user ID or by email address, each
 * paired with a role string.
 */
using System.Runtime.Serialization.Json;

namespace Utility
{
     public class CoAuthor
    {
        int mintUserID;
        string mstrEmailID;
        string mstrRole;

        /// <summary>
        /// ID form: the email is set to an empty string rather than null.
        /// </summary>
        public CoAuthor(int pintUserID, string pstrRole)
        {
            mintUserID = pintUserID;
            mstrEmailID = string.Empty;
            mstrRole = pstrRole;
        }

        /// <summary>
        /// Email form: UserID is 0 unless set later through the property.
        /// </summary>
        public CoAuthor(string pstrEmailID, string pstrRole)
        {
            mintUserID = 0;
            mstrEmailID = pstrEmailID;
            mstrRole = pstrRole;
        }
        public int UserID { get { return mintUserID; } set { mintUserID = value; } }
        public string EmailID { get { return mstrEmailID; } set { mstrEmailID = value; } }
        public string Role { get { return mstrRole; } set { mstrRole = value; } }
    }
}
