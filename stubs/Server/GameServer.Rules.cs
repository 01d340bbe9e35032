// Stand-in for the game's own server, which can't be had here: its rules for users, play and the
// shop (start balance, captcha and binding, coins per finished task, prices from Config/item.json
// and Config/character.json, capsule prizes). The rules are the stand-in's own, kept simple.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace Server
{
    internal sealed class User
    {
        public int Id, Coin, Diamond, Avatar, CharacterId, SkinId;
        public string NicknameCN, NicknameEN, Phone = "", Password = "";
        public readonly SortedDictionary<int, int> Assets = new SortedDictionary<int, int>();
        public readonly Dictionary<string, SortedSet<int>> Levels = new Dictionary<string, SortedSet<int>>();
        public readonly SortedSet<int> Avatars = new SortedSet<int>();
        public readonly SortedSet<int> Skins = new SortedSet<int>();

        /// <summary>Stars are the finished tasks of all levels.</summary>
        public int Stars
        {
            get { return Levels.Values.Sum(t => t.Count); }
        }

        public int Count(int itemId)
        {
            return Assets.TryGetValue(itemId, out int n) ? n : 0;
        }

        public void Add(int itemId, int n)
        {
            Assets[itemId] = Count(itemId) + n;
        }
    }

    public sealed partial class GameServer
    {
        // ---------------------------------------------------------------- users

        private User NewUser()
        {
            User user = new User { Id = nextUserId++, Coin = StartCoins, Diamond = StartDiamonds };
            user.NicknameCN = "游客" + user.Id;
            user.NicknameEN = "Guest" + user.Id;
            user.Avatar = catalog.Avatars.Count == 0 || catalog.Avatars.ContainsKey(DefaultAvatar) ? DefaultAvatar : catalog.Avatars.Keys.Min();
            user.Avatars.Add(user.Avatar);
            UnlockAvatars(user);

            // The first character of the shop with its free skin; every character's free skin and
            // the skins without an unlock rule are owned from the start.
            CharacterInfo first = catalog.Characters.FirstOrDefault();
            user.CharacterId = first != null ? first.Id : 10;
            user.SkinId = first != null && first.FreeSkinId != 0 ? first.FreeSkinId
                : catalog.Skins.Values.Where(s => s.CharGroup == user.CharacterId).Select(s => s.Id).DefaultIfEmpty(0).Min();
            foreach (CharacterInfo c in catalog.Characters.Where(c => c.FreeSkinId != 0))
            {
                user.Skins.Add(c.FreeSkinId);
            }
            foreach (SkinInfo s in catalog.Skins.Values.Where(s => s.UnlockType == 0))
            {
                user.Skins.Add(s.Id);
            }
            if (user.SkinId != 0)
            {
                user.Skins.Add(user.SkinId);
            }
            users.Add(user);
            return user;
        }

        /// <summary>Avatars without an unlock rule are free; unlockType 1 ones come with enough stars.</summary>
        private void UnlockAvatars(User user)
        {
            foreach (AvatarInfo a in catalog.Avatars.Values)
            {
                if (a.UnlockType == 0 || (a.UnlockType == 1 && user.Stars >= a.UnlockValue))
                {
                    user.Avatars.Add(a.Id);
                }
            }
        }

        private string IssueToken(User user)
        {
            string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
            tokens[token] = user;
            return token;
        }

        private User Authorize(string header)
        {
            string token = header != null && header.StartsWith("Bearer ") ? header.Substring(7).Trim() : null;
            if (token == null || !tokens.TryGetValue(token, out User user))
            {
                throw Fail(401, "登录已失效，请重新登录", "Not logged in: missing or unknown token", 401);
            }
            return user;
        }

        private Reply Login(JsonObject body)
        {
            string phone = Catalog.Str(body, "phoneNumber");
            string password = Catalog.Str(body, "password");
            User user = users.FirstOrDefault(u => u.Phone != "" && u.Phone == phone && u.Password != "" && u.Password == password);
            if (user == null)
            {
                throw Fail(400, "手机号或密码错误", "Wrong phone number or password");
            }
            return Json(new JsonObject { ["token"] = IssueToken(user) });
        }

        private Reply Captcha(JsonObject body)
        {
            string phone = Catalog.Str(body, "phoneNumber");
            if (!Regex.IsMatch(phone, "^1\\d{10}$"))
            {
                throw Fail(400, "手机号格式错误", "Not a valid phone number");
            }
            string code = RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6");
            captchas[phone] = code;
            Log?.WriteLine("captcha for " + phone + ": " + code);
            bool hasPassword = users.Any(u => u.Phone == phone && u.Password != "");
            return Json(new JsonObject { ["hasPassword"] = hasPassword });
        }

        private Reply Bind(User user, JsonObject body)
        {
            string phone = Catalog.Str(body, "phoneNumber");
            string password = Catalog.Str(body, "password");
            if (!captchas.TryGetValue(phone, out string code) || code != Catalog.Str(body, "captcha"))
            {
                throw Fail(400, "验证码错误", "Wrong captcha");
            }
            if (users.Any(u => u != user && u.Phone == phone))
            {
                throw Fail(400, "该手机号已绑定其他账号", "This phone number is bound to another account");
            }
            if (password != "" && !Regex.IsMatch(password, "^[A-Za-z0-9]{6,20}$"))
            {
                throw Fail(400, "密码须为6到20位字母或数字", "The password must be 6 to 20 letters or digits");
            }
            if (password == "" && user.Password == "")
            {
                throw Fail(400, "请设置密码", "A password is needed");
            }
            captchas.Remove(phone);
            user.Phone = phone;
            if (password != "")
            {
                user.Password = password;
            }
            return Json(new JsonObject());
        }

        private JsonObject UserInfo(User user)
        {
            UnlockAvatars(user);
            JsonArray levels = new JsonArray();
            foreach (KeyValuePair<string, SortedSet<int>> level in user.Levels.OrderBy(l => LevelOrder(l.Key)))
            {
                levels.Add(new JsonObject { ["levelId"] = level.Key, ["tasks"] = new JsonArray(level.Value.Select(t => (JsonNode)t).ToArray()) });
            }
            return new JsonObject
            {
                ["id"] = user.Id,
                ["nicknameCN"] = user.NicknameCN,
                ["nicknameEN"] = user.NicknameEN,
                // A user with no bound phone has none to give.
                ["phoneNumber"] = user.Phone == "" ? null : user.Phone,
                ["avatar"] = user.Avatar,
                // The game reads the owned avatars as strings and the owned skins as numbers.
                ["avatars"] = new JsonArray(user.Avatars.Select(a => (JsonNode)a.ToString()).ToArray()),
                ["coin"] = user.Coin,
                ["diamond"] = user.Diamond,
                ["assets"] = new JsonArray(user.Assets.Select(a => (JsonNode)new JsonObject { ["itemId"] = a.Key, ["itemCount"] = a.Value }).ToArray()),
                ["levels"] = levels,
                ["characterId"] = user.CharacterId,
                ["skinId"] = user.SkinId,
                ["skins"] = new JsonArray(user.Skins.Select(s => (JsonNode)s).ToArray())
            };
        }

        /// <summary>"2-5" sorts as chapter 2, level 5, so the records come in play order.</summary>
        private static long LevelOrder(string levelId)
        {
            string[] parts = levelId.Split('-');
            long chapter = parts.Length > 0 && int.TryParse(parts[0], out int c) ? c : 0;
            long level = parts.Length > 1 && int.TryParse(parts[1], out int l) ? l : 0;
            return chapter * 100000 + level;
        }

        private Reply UseAvatar(User user, string id)
        {
            if (!int.TryParse(id, out int avatarId) || (catalog.Avatars.Count > 0 && !catalog.Avatars.ContainsKey(avatarId)))
            {
                throw Fail(404, "没有这个头像", "No such avatar");
            }
            UnlockAvatars(user);
            if (!user.Avatars.Contains(avatarId))
            {
                throw Fail(403, "头像未解锁", "This avatar is locked");
            }
            user.Avatar = avatarId;
            return Json(new JsonObject());
        }

        // ---------------------------------------------------------------- play and shop

        private Reply Level(User user, JsonObject body)
        {
            string levelId = Catalog.Str(body, "levelId");
            if (catalog.LevelIds.Count > 0 ? !catalog.LevelIds.Contains(levelId) : !Regex.IsMatch(levelId, "^\\d+-\\d+$"))
            {
                throw Fail(404, "没有这个关卡", "No such level: " + levelId);
            }
            IEnumerable<int> tasks = (body["tasks"] as JsonArray ?? new JsonArray()).Select(t => Catalog.AsInt(t, -1));
            if (catalog.LevelTasks.TryGetValue(levelId, out HashSet<int> known))
            {
                tasks = tasks.Where(known.Contains);
            }
            if (!user.Levels.TryGetValue(levelId, out SortedSet<int> done))
            {
                done = user.Levels[levelId] = new SortedSet<int>();
            }
            int fresh = tasks.Distinct().Count(t => done.Add(t));
            int coin = fresh * CoinsPerTask;
            user.Coin += coin;
            return Json(new JsonObject { ["coin"] = coin });
        }

        private ItemInfo Item(int itemId)
        {
            if (!catalog.Items.TryGetValue(itemId, out ItemInfo item))
            {
                throw Fail(404, "没有这个物品", "No such item: " + itemId);
            }
            return item;
        }

        private static int Quantity(JsonObject body)
        {
            int quantity = Catalog.Int(body, "quantity", 1);
            if (quantity < 1 || quantity > 999)
            {
                throw Fail(400, "数量错误", "Bad quantity");
            }
            return quantity;
        }

        private static bool PricedInDiamonds(string priceType)
        {
            string t = priceType.Trim('"').ToUpperInvariant();
            return t == "2" || t == "GEM" || t == "DIAMOND";
        }

        private static void Pay(User user, bool diamonds, int amount)
        {
            if ((diamonds ? user.Diamond : user.Coin) < amount)
            {
                throw diamonds ? Fail(400, "钻石不足", "Not enough diamonds", 1113) : Fail(400, "金币不足", "Not enough coins", 1113);
            }
            if (diamonds)
            {
                user.Diamond -= amount;
            }
            else
            {
                user.Coin -= amount;
            }
        }

        private Reply Purchase(User user, string id, JsonObject body)
        {
            ItemInfo item = Item(int.TryParse(id, out int itemId) ? itemId : -1);
            int quantity = Quantity(body);
            if (item.ItemType == "GEM")
            {
                throw Fail(400, "钻石需在商店付款购买", "Gems are bought with money in the store, which is never paid here");
            }
            if (item.ItemType == "COIN")
            {
                // A coin pack: paid in diamonds and credited in coins (itemValue each), as the
                // game's pay view does on its side.
                Pay(user, true, item.PriceValue * quantity);
                user.Coin += (int.TryParse(item.ItemValue, out int coins) ? coins : 0) * quantity;
                return Json(new JsonObject());
            }
            Pay(user, PricedInDiamonds(item.PriceType), item.PriceValue * quantity);
            user.Add(item.Id, quantity);
            return Json(new JsonObject());
        }

        private Reply BuySkin(User user, JsonObject body)
        {
            int skinId = Catalog.Int(body, "skinId");
            if (!catalog.Skins.TryGetValue(skinId, out SkinInfo skin))
            {
                throw Fail(404, "没有这个皮肤", "No such skin: " + skinId);
            }
            if (user.Skins.Contains(skinId))
            {
                throw Fail(400, "已拥有该皮肤", "This skin is owned already");
            }
            switch (skin.UnlockType)
            {
                case 1:
                    if (user.Stars < skin.UnlockValue)
                    {
                        throw Fail(400, "星星不足", "Not enough stars", 1113);
                    }
                    break;
                case 2:
                    // unlockParam 1 prices it in coins, 2 in diamonds.
                    Pay(user, skin.UnlockParam == 2, skin.UnlockValue);
                    break;
                case 3:
                    // unlockParam is the chip item, unlockValue the chips it takes.
                    if (user.Count(skin.UnlockParam) < skin.UnlockValue)
                    {
                        throw Fail(400, "碎片不足", "Not enough chips", 1113);
                    }
                    user.Add(skin.UnlockParam, -skin.UnlockValue);
                    break;
            }
            user.Skins.Add(skinId);
            return Json(new JsonObject());
        }

        private Reply UseSkin(User user, JsonObject body)
        {
            int characterId = Catalog.Int(body, "characterId");
            int skinId = Catalog.Int(body, "skinId");
            bool characterKnown = catalog.Characters.Count == 0 || catalog.Characters.Any(c => c.Id == characterId);
            bool skinFits = !catalog.Skins.TryGetValue(skinId, out SkinInfo skin) || skin.CharGroup == characterId;
            if (!characterKnown || !skinFits)
            {
                throw Fail(400, "角色与皮肤不符", "This skin is not one of that character's");
            }
            if (!user.Skins.Contains(skinId))
            {
                throw Fail(403, "皮肤未拥有", "This skin is not owned");
            }
            user.CharacterId = characterId;
            user.SkinId = skinId;
            return Json(new JsonObject());
        }

        private Reply Gashapon(User user, JsonObject body)
        {
            int machine = Catalog.Int(body, "itemId");
            if (machine != 111 && machine != 112)
            {
                throw Fail(400, "没有这种扭蛋", "No such capsule machine: " + machine);
            }
            // Prizes: skin chips (TOKEN) and coin prizes that are not on sale (COIN, status not 1).
            List<ItemInfo> pool = catalog.Items.Values.Where(i => i.ItemType == "TOKEN" || (i.ItemType == "COIN" && i.Status != 1)).ToList();
            if (pool.Count == 0)
            {
                throw Fail(400, "扭蛋机是空的", "The capsule machine has no prizes");
            }
            Pay(user, machine == 112, Item(machine).PriceValue);
            SortedDictionary<int, int> won = new SortedDictionary<int, int>();
            for (int i = 0; i < PrizesPerCapsule; i++)
            {
                int prize = pool[random.Next(pool.Count)].Id;
                won[prize] = (won.TryGetValue(prize, out int n) ? n : 0) + 1;
            }
            JsonArray prizes = new JsonArray();
            foreach (KeyValuePair<int, int> w in won)
            {
                ItemInfo item = catalog.Items[w.Key];
                if (item.ItemType == "COIN")
                {
                    user.Coin += (int.TryParse(item.ItemValue, out int coins) ? coins : 0) * w.Value;
                }
                else
                {
                    user.Add(item.Id, w.Value);
                }
                prizes.Add(new JsonObject { ["itemId"] = w.Key, ["quantity"] = w.Value });
            }
            return Json(new JsonObject { ["prizes"] = prizes });
        }

        private Reply AlipayOrder(User user, JsonObject body)
        {
            ItemInfo item = Item(Catalog.Int(body, "itemId"));
            int quantity = Quantity(body);
            if (item.ItemType != "GEM")
            {
                throw Fail(400, "该物品不能用支付宝购买", "This item is not sold for money");
            }
            string order = "app_id=stand-in&method=alipay.trade.app.pay&charset=utf-8"
                + "&out_trade_no=" + Convert.ToHexString(RandomNumberGenerator.GetBytes(8)).ToLowerInvariant()
                + "&subject=" + Uri.EscapeDataString(item.NameEN ?? "")
                + "&total_amount=" + (item.PriceValue * quantity).ToString("0.00", CultureInfo.InvariantCulture)
                + "&item_id=" + item.Id + "&quantity=" + quantity + "&user_id=" + user.Id;
            return new Reply { Body = Encoding.UTF8.GetBytes(order), Type = "text/plain; charset=utf-8" };
        }
    }
}
