// Stand-in of the store's PHP server: the res/PHPScripts/*.php routes and the files under res/, answered from the data folder.
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace StoreServer
{
    public static class Php
    {
        const string P = "/res/PHPScripts/";

        public static void Map(WebApplication app, Data data)
        {
            // Users: {"rows":[RowData...]}; the basket is JSON text keyed by store id.
            app.MapGet(P + "GetUsersData.php", () => Data.Json(data.Read("db/users.json", "{\"rows\":[]}")));

            app.MapPost(P + "AddUser.php", async (HttpRequest req) =>
            {
                JsonNode user = JsonNode.Parse(await new StreamReader(req.Body).ReadToEndAsync());
                lock (data.Gate)
                {
                    JsonNode table = data.Read("db/users.json", "{\"rows\":[]}");
                    JsonArray rows = table["rows"].AsArray();
                    int id = Data.NextId(rows);
                    rows.Add(new JsonObject
                    {
                        ["id"] = id, ["name"] = Data.Text(user, "name"), ["pass"] = Data.Text(user, "pass"),
                        ["phone"] = Data.Text(user, "phone"), ["email"] = Data.Text(user, "email"),
                        ["basket"] = Data.Text(user, "basket") ?? "{}", ["address"] = Data.Text(user, "address"),
                        ["city"] = Data.Text(user, "city"), ["country"] = Data.Text(user, "country"),
                        ["own"] = int.Parse(Data.Text(user, "own") ?? "0"), ["active"] = int.Parse(Data.Text(user, "active") ?? "1")
                    });
                    data.Write("db/users.json", table);
                    return Results.Text(id.ToString());
                }
            });

            app.MapPost(P + "UpdateUserBasket.php", async (HttpRequest req) =>
            {
                IFormCollection form = await req.ReadFormAsync();
                lock (data.Gate)
                {
                    JsonNode table = data.Read("db/users.json", "{\"rows\":[]}");
                    JsonNode user = table["rows"].AsArray().FirstOrDefault(u => Data.Text(u, "id") == form["userID"]);
                    if (user == null) return Results.Text("No user " + form["userID"], statusCode: 404);
                    user["basket"] = form["basket"].ToString();
                    data.Write("db/users.json", table);
                    return Results.Text("Basket of user " + form["userID"] + " updated");
                }
            });

            // Orders: answers the new order's id, which the game hands to the mailer's orderUpdate.
            app.MapPost(P + "InsertOrder.php", async (HttpRequest req) =>
            {
                IFormCollection form = await req.ReadFormAsync();
                lock (data.Gate)
                {
                    JsonArray orders = data.Read("db/orders.json", "[]").AsArray();
                    int id = Data.NextId(orders);
                    orders.Add(new JsonObject
                    {
                        ["id"] = id, ["user_id"] = int.Parse(form["user_id"]), ["store_id"] = int.Parse(form["store_id"]),
                        ["order_items"] = JsonNode.Parse(form["order_items"].ToString()), ["note"] = form["note"].ToString(), ["date"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
                    });
                    data.Write("db/orders.json", orders);
                    return Results.Text(id.ToString());
                }
            });

            // The catalogue: a bare array of ItemsEditor.ItemData, kept in insertion order; the edits send one ItemData as JSON.
            app.MapGet(P + "fetch_items.php", () => Data.Json(data.Read("db/catalogue.json", "[]")));
            app.MapPost(P + "add_item.php", (HttpRequest req) => EditCatalogue(req, data, "add"));
            app.MapPost(P + "update_item_info.php", (HttpRequest req) => EditCatalogue(req, data, "update"));
            app.MapPost(P + "delete_item.php", (HttpRequest req) => EditCatalogue(req, data, "delete"));

            // Item files: thumbs and 2D images by file name, bundles into the folder named by "path" (assetbundles/win|android|webgl).
            app.MapPost(P + "uploadThumb.php", (HttpRequest req) => Upload(req, data, "thumbs"));
            app.MapPost(P + "uploadImage.php", (HttpRequest req) => Upload(req, data, "images"));
            app.MapPost(P + "uploadBundle.php", (HttpRequest req) => Upload(req, data, null));
            app.MapPost(P + "deleteThumb.php", async (HttpRequest req) =>
            {
                string name = Path.GetFileName((await req.ReadFormAsync())["filename"].ToString());
                string path = data.PathOf("res/thumbs/" + name);
                if (name == "" || !File.Exists(path)) return Results.Text("No thumb " + name, statusCode: 404);
                File.Delete(path);
                return Results.Text("Deleted thumb " + name);
            });

            // Avatars: the thumbs under res/characters/thumbs; each name less ".png" is the avatar bundle's name.
            app.MapGet(P + "Char_Thumbs.php", () =>
            {
                string dir = data.PathOf("res/characters/thumbs");
                string[] names = Directory.Exists(dir) ? Directory.GetFiles(dir, "*.png").Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToArray() : new string[0];
                return Data.Json(new JsonObject { ["images"] = new JsonArray(names.Select(n => (JsonNode)n).ToArray()) });
            });

            // Stores: the table of StoreDetails; layouts and items are the files res/stores/Store-{id}.json and StoreItems-{id}.json.
            app.MapGet(P + "GetStores.php", () => Data.Json(data.Read("db/stores.json", "{\"rows\":[]}")));
            app.MapPost(P + "UploadStore.php", async (HttpRequest req) =>
            {
                IFormCollection form = await req.ReadFormAsync();
                string name = Path.GetFileName(form["fileName"].ToString());
                if (name == "") return Results.Text("No fileName", statusCode: 400);
                lock (data.Gate) File.WriteAllText(data.PathOf("res/stores/" + name), form["jsonData"]);
                return Results.Text($"Saved {name} ({form["jsonData"].ToString().Length} chars) from user {form["userId"]}");
            });

            // Every other file under res/: thumbs, images, bundles, avatars, store files.
            app.MapGet("/res/{**path}", (string path) =>
            {
                string file = data.PathOf("res/" + path);
                if (!File.Exists(file)) return Results.Text("Not found: /res/" + path, statusCode: 404);
                string type = file.EndsWith(".png") ? "image/png" : file.EndsWith(".json") ? "application/json" : "application/octet-stream";
                return Results.Bytes(File.ReadAllBytes(file), type);
            });
        }

        static async Task<IResult> EditCatalogue(HttpRequest req, Data data, string action)
        {
            JsonNode item = JsonNode.Parse(await new StreamReader(req.Body).ReadToEndAsync());
            string code = Data.Text(item, "code");
            if (string.IsNullOrEmpty(code)) return Results.Text("No item code", statusCode: 400);
            lock (data.Gate)
            {
                JsonArray items = data.Read("db/catalogue.json", "[]").AsArray();
                JsonNode found = items.FirstOrDefault(i => Data.Text(i, "code") == code);
                if (action == "add" && found != null) return Results.Text("Item " + code + " exists", statusCode: 409);
                if (action != "add" && found == null) return Results.Text("No item " + code, statusCode: 404);
                int index = items.IndexOf(found);
                if (action != "add") items.RemoveAt(index);
                if (action == "add") items.Add(item);
                if (action == "update") items.Insert(index, item);
                data.Write("db/catalogue.json", items);
                return Results.Text($"Item {code} " + (action == "add" ? "added" : action + "d"));
            }
        }

        static async Task<IResult> Upload(HttpRequest req, Data data, string folder)
        {
            IFormCollection form = await req.ReadFormAsync();
            IFormFile file = form.Files["file"];
            if (file == null) return Results.Text("No file", statusCode: 400);
            string dir = Path.GetFullPath(data.PathOf("res/" + (folder ?? form["path"].ToString())));
            if (!dir.StartsWith(data.PathOf("res") + Path.DirectorySeparatorChar)) return Results.Text("Bad path", statusCode: 400);
            Directory.CreateDirectory(dir);
            string target = Path.Combine(dir, Path.GetFileName(file.FileName));
            using (FileStream stream = File.Create(target)) await file.CopyToAsync(stream);
            return Results.Text($"Uploaded {Path.GetRelativePath(data.Dir, target)} ({file.Length} bytes)");
        }
    }
}
