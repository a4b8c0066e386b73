// Stand-in of the store's mailer (activation codes, order mails, printed to the server's log) and of the data server's api/store.
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace StoreServer
{
    public static class Mailer
    {
        // Statuses of verification/check: 10 the code matches (the user is activated), 20 another code, 30 no code was sent.
        public static void Map(WebApplication app, Data data)
        {
            // {"Identifier":"5"}: a new code for that user, mailed (printed) to the user's address.
            app.MapPost("/verification/start", async (HttpRequest req) =>
            {
                string identifier = Data.Text(JsonNode.Parse(await new StreamReader(req.Body).ReadToEndAsync()), "Identifier");
                lock (data.Gate)
                {
                    JsonNode user = Data.FindUser(data.Read("db/users.json", "{\"rows\":[]}")["rows"].AsArray(), identifier ?? "");
                    if (user == null) return Data.Json(new JsonObject { ["Identifier"] = identifier, ["status"] = 30 }, 404);
                    string code = Random.Shared.Next(100000, 1000000).ToString();
                    JsonNode codes = data.Read("db/codes.json", "{}");
                    codes[identifier] = code;
                    data.Write("db/codes.json", codes);
                    Console.WriteLine($"[mailer] To: {Data.Text(user, "email")} ({Data.Text(user, "name")}) Subject: your activation code Body: {code}");
                    return Data.Json(new JsonObject { ["Identifier"] = identifier, ["status"] = "sent" });
                }
            });

            // ?Identifier=&code=: a matching code activates the user (active 0) and is used up.
            app.MapGet("/verification/check", (string Identifier, string code) =>
            {
                lock (data.Gate)
                {
                    JsonNode codes = data.Read("db/codes.json", "{}");
                    string sent = Data.Text(codes, Identifier ?? "");
                    int status = sent == null ? 30 : sent == code ? 10 : 20;
                    if (status == 10)
                    {
                        JsonNode table = data.Read("db/users.json", "{\"rows\":[]}");
                        Data.FindUser(table["rows"].AsArray(), Identifier)["active"] = 0;
                        data.Write("db/users.json", table);
                        codes.AsObject().Remove(Identifier);
                        data.Write("db/codes.json", codes);
                    }
                    return Data.Json(new JsonObject { ["Identifier"] = Identifier, ["status"] = status });
                }
            });

            // {"orderID":"7"}: the order mail, with the order's lines, to the customer.
            app.MapPost("/orderUpdate", async (HttpRequest req) =>
            {
                string id = Data.Text(JsonNode.Parse(await new StreamReader(req.Body).ReadToEndAsync()), "orderID");
                JsonNode order = data.Read("db/orders.json", "[]").AsArray().FirstOrDefault(o => Data.Text(o, "id") == id);
                if (order == null) return Data.Json(new JsonObject { ["orderID"] = id, ["status"] = "no such order" }, 404);
                JsonNode user = Data.FindUser(data.Read("db/users.json", "{\"rows\":[]}")["rows"].AsArray(), Data.Text(order, "user_id"));
                JsonNode store = data.Read("db/stores.json", "{\"rows\":[]}")["rows"].AsArray().FirstOrDefault(s => Data.Text(s, "id") == Data.Text(order, "store_id"));
                Console.WriteLine($"[mailer] To: {Data.Text(user, "email") ?? "user " + Data.Text(order, "user_id")} Subject: order {id} at {Data.Text(store, "name") ?? "store " + Data.Text(order, "store_id")} ({Data.Text(order, "date")})");
                double total = 0;
                foreach (JsonNode line in order["order_items"].AsArray())
                {
                    double sum = (int)line["quantity"] * (double)line["price"];
                    total += sum;
                    Console.WriteLine($"[mailer]   {Data.Text(line, "ItemName")} x{line["quantity"]} at ${line["price"]} = ${sum:0.00}");
                }
                Console.WriteLine($"[mailer]   Total ${total:0.00}. Note: {Data.Text(order, "note")}");
                return Data.Json(new JsonObject { ["orderID"] = id, ["status"] = "sent", ["total"] = Math.Round(total, 2) });
            });

            // ServerTest's multipart upload: the part "storeFile" is kept as api/store/{its file name}.
            app.MapPost("/api/store", async (HttpRequest req) =>
            {
                IFormFile file = (await req.ReadFormAsync()).Files["storeFile"];
                if (file == null) return Results.Text("No storeFile", statusCode: 400);
                string target = data.PathOf("api/store/" + Path.GetFileName(file.FileName));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                using (FileStream stream = File.Create(target)) await file.CopyToAsync(stream);
                return Results.Text($"Stored {Path.GetFileName(target)} ({file.Length} bytes)");
            });
        }
    }
}
