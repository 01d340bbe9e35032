/*
 * Holds the backend host names and endpoint paths used by HttpRequest. Most constants are paths
 * relative to a host. The CDN token entry is a full URL, and HttpRequest sends it unchanged
 * because it contains "http".
 */
using LitJson;
using UnityEngine;
using UnityEngine.Networking;
using telteNia;

public class API
{
    public const string dev_domain = "https://dev-box-backend.example";

    public const string teltenia_domain = "https://box-backend.example";

    public const string teltenia_localTest = "http://172.16.7.24:3333";

    public const string zendenix_api_domain = "https://api.example";

    public const string force_update_url = "/api/teltenia/version";

    public const string login_url = "/api/teltenia/users/login";

    public const string register_url = "/api/teltenia/sign-up";

    public const string user_url = "/api/teltenia/user";

    public const string vistor_url = "/api/teltenia/users";

    public const string blocks_url = "/api/teltenia/blocks";

    public const string post_level = "/api/teltenia/level";

    public const string post_chest = "/api/teltenia/gashapon";

    public const string post_set_skin = "/api/teltenia/skins/use";

    public const string post_buy_skin = "/api/teltenia/skins/buy";

    public const string post_buy_item = "/api/teltenia/purchase";

    public const string get_cdn_token = "https://api.example/tiger/cdn/token";

    public const string get_captcha = "/api/teltenia/captchas";

    public const string binding_phone = "/api/teltenia/users/bind/phone";

    public const string purchase_ios_receipt = "/api/teltenia/item/receipt/ios";

    public const string purchase_alipay = "/api/teltenia/alipay/orders";

    public const string set_avatar = "/api/teltenia/avatars/";

    /// <summary>
    /// HttpRequest puts this host in front of every relative path. It is static and writable, so
    /// assigning another host at runtime, such as dev_domain, redirects all later requests.
    /// </summary>
    public static string domain = teltenia_domain;
}
