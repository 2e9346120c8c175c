// Stand-in for the outside account service's sign-in API (/ucenter/user/*, form posts of DalnoNorLogin): visitor
// sign-in by device, register and log in with a name and password, bind an ID card. It answers
// {code, msg, data{username, password, open_id, token, id_card}}; the game server's User.Login then takes the
// account's open_id as the "pellatia" login's uid.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    public class SignInAccount
    {
        public string Name, Password, OpenId, Token;
        public bool IdCard;
    }

    public static class SignInApi
    {
        public static Reply Handle(string action, JsonObject form)
        {
            var accounts = Store.S.SignIn;
            string name = form["username"]?.ToString(), pwd = form["pwd"]?.ToString(), device = form["device"]?.ToString() ?? "";
            SignInAccount a;
            switch (action)
            {
                case "login_with_visitor":
                    if (!accounts.TryGetValue("visitor:" + device, out a)) accounts["visitor:" + device] = a = New("visitor" + (accounts.Count + 1), "");
                    break;
                case "register_with_username":
                    if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(pwd)) return Answer(1, "name and password needed", null);
                    if (accounts.ContainsKey(name)) return Answer(1, "the name is taken", null);
                    accounts[name] = a = New(name, pwd);
                    break;
                case "login_with_username":
                    if (name == null || !accounts.TryGetValue(name, out a) || a.Password != pwd) return Answer(1, "wrong name or password", null);
                    break;
                case "bind_card":
                    a = null;
                    foreach (var x in accounts.Values) if (x.Token == form["token"]?.ToString()) a = x;
                    if (a == null || string.IsNullOrEmpty(form["cardid"]?.ToString())) return Answer(1, "the card was not bound", null);
                    a.IdCard = true;
                    return Answer(0, "", new JsonObject());
                default:
                    return Answer(1, "unknown", null);
            }
            a.Token = Guid.NewGuid().ToString("N");
            return Answer(0, "", new JsonObject { ["username"] = a.Name, ["password"] = a.Password, ["open_id"] = a.OpenId, ["token"] = a.Token, ["id_card"] = a.IdCard });
        }

        static SignInAccount New(string name, string pwd)
        {
            return new SignInAccount { Name = name, Password = pwd, OpenId = "open" + Guid.NewGuid().ToString("N").Substring(0, 12) };
        }

        static Reply Answer(int code, string msg, JsonObject data)
        {
            return Reply.Json(new JsonObject { ["code"] = code, ["msg"] = msg, ["data"] = data });
        }
    }
}
