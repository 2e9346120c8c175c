/*
 * Reads avatar configuration rows from a JsonLiteDB table into ItemAvatarData, and wraps each row
 * in an ItemAvatarInfo that holds the player's new, in-use and unlocked flags for it. The info
 * object's methods move those flags between states, and Lock also asks the player to refresh its
 * got-avatar state using the row's Heard value.
 */
using System;
using XPlugin.Data.JsonLiteDB;

namespace GameClient
{
    public class ItemAvatarData
    {
        public int Heard;
        public int UnlockType;
        public int Target;
        public int ID;
        public bool AvatarDefault;
        public AvatarType Type;
        public AvatarID2Enum TypeName;

        public ItemAvatarData(JsonLiteDB.TableReader reader)
        {
            Heard = reader["Heard"].AsInt();
            UnlockType = reader["UnlockType"].AsInt();
            Target = reader["Target"].AsInt();
            ID = reader["ID"].OptInt();
            // The column is an integer, and only the value 1 counts as true; 0 or any other number
            // gives false.
            AvatarDefault = reader["AvatarDefault"].AsInt() == 1;
            Type = (AvatarType)reader["Type"].OptInt();
            // TypeName has no column of its own; it reuses ID cast to the enum, so it must come
            // after ID is read.
            TypeName = (AvatarID2Enum)ID;
        }

        public bool IsUnlock()
        {
            // Only UnlockType 1 depends on game progress, checked through the forest module with
            // Target; every other unlock type counts as unlocked.
            if (UnlockType == 1)
            {
                return Client.Ins.MergeForest.CheckHumanUnlock(Target);
            }

            return true;
        }
    }

    public class ItemAvatarInfo
    {
        public ItemAvatarData Data;
        public NotifyMark NewMark = new NotifyMark();
        public bool IsNew;
        public bool IsUse;
        public bool IsUnlock;

        public ItemAvatarInfo(ItemAvatarData data)
        {
            Data = data;
            IsNew = false;
            IsUse = false;
        }

        public void Reset()
        {
            IsUse = false;
        }

        public void New()
        {
            // New marks the avatar unlocked as well as new and switches the notify mark on; Red
            // later clears both.
            IsUnlock = true;
            IsNew = true;
            NewMark.ChangeNotify(true);
        }

        public void Use()
        {
            IsNew = false;
            IsUse = true;
        }

        public void Unlock()
        {
            IsUnlock = true;
            IsUse = false;
        }

        public void Lock()
        {
            IsUnlock = false;
            IsUse = false;
            Client.Ins.Player.RefreshGotAvatar(Data.Heard);
        }

        public void Red()
        {
            IsNew = false;
            NewMark.ChangeNotify(false);
        }
    }
}
