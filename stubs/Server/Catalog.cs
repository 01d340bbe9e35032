// Stand-in for the game's own server, which can't be had here: the shared catalogue, read from the
// same Config/*.json files the game ships (items and prices, skins, characters, avatars, levels and
// their tasks), so that both sides agree. A missing or unreadable file reads as empty.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Server
{
    internal sealed class ItemInfo
    {
        public int Id, PriceValue, Status;
        public string PriceType, ItemType, ItemValue, NameCH, NameEN;
    }

    internal sealed class SkinInfo
    {
        public int Id, CharGroup, UnlockType, UnlockParam, UnlockValue;
    }

    internal sealed class AvatarInfo
    {
        public int Id, UnlockType, UnlockValue;
    }

    internal sealed class CharacterInfo
    {
        public int Id, FreeSkinId;
    }

    internal sealed class Catalog
    {
        public readonly Dictionary<int, ItemInfo> Items = new Dictionary<int, ItemInfo>();
        public readonly Dictionary<int, SkinInfo> Skins = new Dictionary<int, SkinInfo>();
        public readonly Dictionary<int, AvatarInfo> Avatars = new Dictionary<int, AvatarInfo>();
        public readonly List<CharacterInfo> Characters = new List<CharacterInfo>();
        public readonly List<string> LevelIds = new List<string>();
        public readonly Dictionary<string, HashSet<int>> LevelTasks = new Dictionary<string, HashSet<int>>();

        public Catalog(string dir)
        {
            foreach (JsonObject o in Objects(Read(dir, "item.json")))
            {
                ItemInfo item = new ItemInfo
                {
                    Id = Int(o, "itemId"), PriceValue = Int(o, "priceValue"), Status = Int(o, "status"),
                    PriceType = Str(o, "priceType"), ItemType = Str(o, "itemType"), ItemValue = Str(o, "itemValue"),
                    NameCH = Str(o, "nameCH"), NameEN = Str(o, "nameEN")
                };
                // As in the game's ItemManager, the first entry of a repeated id wins.
                Items.TryAdd(item.Id, item);
            }
            foreach (JsonObject o in Objects(Read(dir, "character.json")))
            {
                SkinInfo skin = new SkinInfo
                {
                    Id = Int(o, "skinId"), CharGroup = Int(o, "charGroup"), UnlockType = Int(o, "unlockType"),
                    UnlockParam = Int(o, "unlockParam"), UnlockValue = Int(o, "unlockValue")
                };
                Skins.TryAdd(skin.Id, skin);
            }
            foreach (JsonObject o in Objects(Read(dir, "avatar.json")))
            {
                AvatarInfo avatar = new AvatarInfo { Id = Int(o, "avatarId"), UnlockType = Int(o, "unlockType"), UnlockValue = Int(o, "unlockValue") };
                Avatars.TryAdd(avatar.Id, avatar);
            }
            foreach (JsonObject o in Objects(Read(dir, "newshop.json")?["character"]))
            {
                Characters.Add(new CharacterInfo { Id = Int(o, "id"), FreeSkinId = Int(o, "freeSkinId") });
            }
            foreach (JsonObject chapter in Objects(Read(dir, "map.json")?["levelResult"]))
            {
                foreach (JsonObject level in Objects(chapter["level"]))
                {
                    LevelIds.Add(Str(level, "levelId"));
                }
            }
            foreach (JsonObject o in Objects(Read(dir, "task.json")))
            {
                LevelTasks[Str(o, "level")] = new HashSet<int>(Objects(o["tasks"]).Select(t => Int(t, "task")));
            }
        }

        private static JsonNode Read(string dir, string file)
        {
            try
            {
                JsonDocumentOptions options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
                return JsonNode.Parse(File.ReadAllText(Path.Combine(dir, file)), null, options);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static IEnumerable<JsonObject> Objects(JsonNode node)
        {
            return node is JsonArray array ? array.OfType<JsonObject>() : Enumerable.Empty<JsonObject>();
        }

        /// <summary>A field as an int, whether written as a number, numeric text or a bool.</summary>
        public static int Int(JsonNode node, string name, int fallback = 0)
        {
            return AsInt((node as JsonObject)?[name], fallback);
        }

        public static int AsInt(JsonNode node, int fallback = 0)
        {
            if (node is not JsonValue value)
            {
                return fallback;
            }
            if (value.TryGetValue(out double d))
            {
                return (int)d;
            }
            if (value.TryGetValue(out bool b))
            {
                return b ? 1 : 0;
            }
            if (value.TryGetValue(out string s) && double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
            {
                return (int)d;
            }
            return fallback;
        }

        /// <summary>A field as text (numbers in their JSON form); "" when missing.</summary>
        public static string Str(JsonNode node, string name)
        {
            JsonNode field = (node as JsonObject)?[name];
            if (field is JsonValue value && value.TryGetValue(out string s))
            {
                return s;
            }
            return field == null ? "" : field.ToJsonString();
        }
    }
}
