/*
 * A ScriptableObject asset holding two plain fields, DoWID and Login.
 */
using UnityEngine;

namespace RentaBex.Common.Plugin.Domain.Players
{
    public class User : ScriptableObject
    {
        public int DoWID;
        public string Login;
    }
}
