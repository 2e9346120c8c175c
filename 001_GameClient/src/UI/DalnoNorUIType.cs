/*
 * Names the account screens, numbered 0–5 from UserAgreement to About.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public enum DalnoNorUIType
    {
        UserAgreement = 0,
        Login = 1,
        Register = 2,
        FindPassword = 3,
        BindCard = 4,
        About = 5
    }
}
