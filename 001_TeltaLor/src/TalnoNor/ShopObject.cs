/*
 * Describes an item sold in the shop: id, a two-entry name, a 2×4 table of descriptions, price,
 * prestige, type, a Unity reference, gender, an equivalent object and two event ids.
 * RegisterObjectCodec must be called before ShopObject values travel over uLink. The writer and
 * reader exchange a fixed list of fields in matching order. id_unity and content are never sent,
 * so a received object has id_unity at 0 and content null.
 */
using uLink;
using UnityEngine;

namespace TalnoNor
{
    public class ShopObject
    {
        public int id;
        public string[] nom;
        public string[][] description;
        public int shopPrice;
        public int prestige;
        public ShopObjectType type;
        public string ref_unity;
        public int id_unity;
        public TeltaLor.PlayerGender genre;
        public int equivalentObject;
        public int event_unlock;
        public int event_trigger;

        public GUIContent content;

        /// <summary>
        /// Constructeur vide.
        /// </summary>
        public ShopObject()
        {
            // The fixed sizes here are what WriteObject and ReadObject index directly. A 2-entry
            // name and 2 description rows of 4 slots each must exist before ReadObject fills them.
            nom = new string[2];
            description = new string[2][];
            description[0] = new string[4];
            description[1] = new string[4];
        }

        public bool IsAvailableForClass(TeltaLor.PlayerClassType t)
        {
            // Only row 0 is checked, indexed by the class enum value, so that value must be 0 to
            // 3. A null slot counts as available, because null != string.Empty.
            return description[0][(int)t] != string.Empty;
        }

        #region Code reseau

        public static void RegisterObjectCodec()
        {
            BitStreamCodec.AddAndMakeArray<ShopObject>(ReadObject, WriteObject);
        }

        public static void WriteObject(BitStream stream, object value,
            params object[] codecOptions)
        {
            ShopObject shopObject = (ShopObject)value;
            // Every later read depends on this order, which ReadObject mirrors: id, 2 names, 8
            // descriptions (row 0 then row 1), ref_unity, price, prestige, type, gender,
            // equivalent, then the two event ids.
            stream.WriteInt32(shopObject.id);
            stream.WriteString(shopObject.nom[0]);
            stream.WriteString(shopObject.nom[1]);
            stream.WriteString(shopObject.description[0][0]);
            stream.WriteString(shopObject.description[0][1]);
            stream.WriteString(shopObject.description[0][2]);
            stream.WriteString(shopObject.description[0][3]);
            stream.WriteString(shopObject.description[1][0]);
            stream.WriteString(shopObject.description[1][1]);
            stream.WriteString(shopObject.description[1][2]);
            stream.WriteString(shopObject.description[1][3]);
            stream.WriteString(shopObject.ref_unity);
            stream.WriteInt32(shopObject.shopPrice);
            stream.WriteInt32(shopObject.prestige);
            stream.Write<ShopObjectType>(shopObject.type);
            stream.Write<TeltaLor.PlayerGender>(shopObject.genre);
            stream.WriteInt32(shopObject.equivalentObject);
            // event_trigger is written before event_unlock, the reverse of their declaration
            // order, and ReadObject keeps the same reversal.
            stream.WriteInt32(shopObject.event_trigger);
            stream.WriteInt32(shopObject.event_unlock);
        }

        public static ShopObject ReadObject(BitStream stream, params object[] codecOptions)
        {
            // The constructor supplies the arrays that the indexed reads below assign into.
            ShopObject shopObject = new ShopObject();
            shopObject.id = stream.ReadInt32();
            shopObject.nom[0] = stream.ReadString();
            shopObject.nom[1] = stream.ReadString();
            shopObject.description[0][0] = stream.ReadString();
            shopObject.description[0][1] = stream.ReadString();
            shopObject.description[0][2] = stream.ReadString();
            shopObject.description[0][3] = stream.ReadString();
            shopObject.description[1][0] = stream.ReadString();
            shopObject.description[1][1] = stream.ReadString();
            shopObject.description[1][2] = stream.ReadString();
            shopObject.description[1][3] = stream.ReadString();
            shopObject.ref_unity = stream.ReadString();
            shopObject.shopPrice = stream.ReadInt32();
            shopObject.prestige = stream.ReadInt32();
            shopObject.type = stream.Read<ShopObjectType>();
            shopObject.genre = stream.Read<TeltaLor.PlayerGender>();
            shopObject.equivalentObject = stream.ReadInt32();
            shopObject.event_trigger = stream.ReadInt32();
            shopObject.event_unlock = stream.ReadInt32();
            return shopObject;
        }

        #endregion
    }
}
