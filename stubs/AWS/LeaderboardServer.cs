// Stand-in for the game's leaderboard server on AWS: the SNS save topic with the save function behind it, and the
// DynamoDB tables. The games table answers every game with the leaderboard families of the data file
// leaderboard-families.json (embedded in the Stubs assembly); the users tables live in one JSON file
// (StandInSettings.LeaderboardServerFile), so two players can share it. The server is unreachable when that file cannot
// be opened for reading and writing: requests then fail with an AmazonServiceException around a WebException.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Text.Json.Serialization;
using Amazon.DynamoDBv2.Model;
using Amazon.Runtime;
using Amazon.SimpleNotificationService.Model;
using StandIns;

internal static class LeaderboardServer
{
    const string SaveTopicArn = "arn:aws:sns:us-east-1:000000000000:leaderboards_lambda_save";
    const string TablePrefix = "lfg_stfj_leaderboards_";

    static readonly JsonSerializerOptions options = new JsonSerializerOptions
    {
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
    };

    static string Families
    {
        get
        {
            using var reader = new StreamReader(typeof(LeaderboardServer).Assembly.GetManifestResourceStream("leaderboard-families.json"));
            return reader.ReadToEnd();
        }
    }

    // Answers a request on a later frame, as the SDK's callbacks come back to the main thread.
    public static void Answer<TRequest, TResponse>(TRequest request, AmazonServiceCallback<TRequest, TResponse> callback,
        Func<TRequest, TResponse> handle)
        where TRequest : AmazonWebServiceRequest
        where TResponse : AmazonWebServiceResponse
    {
        Engine.Later(() =>
        {
            TResponse response = null;
            AmazonServiceException error = null;
            try
            {
                response = handle(request);
            }
            catch (AmazonServiceException e)
            {
                error = e;
            }
            callback(new AmazonServiceResult<TRequest, TResponse>(request, response, error));
        });
    }

    // Runs one request on the tables (table name -> rows), holding the file exclusively, and writes them back.
    static T WithTables<T>(Func<Dictionary<string, List<Dictionary<string, AttributeValue>>>, T> handle)
    {
        FileStream file;
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(StandInSettings.LeaderboardServerFile)));
            file = new FileStream(StandInSettings.LeaderboardServerFile, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
        }
        catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
        {
            throw new AmazonServiceException("The leaderboard server cannot be reached: " + e.Message, new WebException(e.Message));
        }
        using (file)
        {
            var tables = file.Length == 0
                ? new Dictionary<string, List<Dictionary<string, AttributeValue>>>()
                : JsonSerializer.Deserialize<Dictionary<string, List<Dictionary<string, AttributeValue>>>>(file, options);
            T result = handle(tables);
            file.SetLength(0);
            JsonSerializer.Serialize(file, tables, options);
            return result;
        }
    }

    static AmazonServiceException Invalid(string errorCode, string message)
    {
        return new AmazonServiceException(message, null) { ErrorCode = errorCode, StatusCode = HttpStatusCode.BadRequest };
    }

    public static ListTopicsResponse ListTopics(ListTopicsRequest request)
    {
        // Lists only the save topic and never sets NextToken, whatever topics exist for the
        // credentials.
        return WithTables(tables => new ListTopicsResponse { Topics = new List<Topic> { new Topic { TopicArn = SaveTopicArn } } });
    }

    public static PublishResponse Publish(PublishRequest request)
    {
        JsonElement score = JsonDocument.Parse(JsonDocument.Parse(request.Message).RootElement.GetProperty("default").GetString()).RootElement;
        return WithTables(tables =>
        {
            // A message to any other topic is dropped but still gets a message id, whereas SNS
            // rejects a topic that does not exist.
            if (request.TopicArn == SaveTopicArn)
            {
                Save(tables, score);
            }
            return new PublishResponse { MessageId = Guid.NewGuid().ToString() };
        });
    }

    // The save function: keeps the best score per user, family and leaderboard.
    static void Save(Dictionary<string, List<Dictionary<string, AttributeValue>>> tables, JsonElement score)
    {
        string family = score.GetProperty("LeaderboardFamily").GetString();
        JsonElement config = JsonDocument.Parse(Families).RootElement.EnumerateArray()
            .FirstOrDefault(c => c.GetProperty("family_id").GetString() == family);
        if (config.ValueKind == JsonValueKind.Undefined)
        {
            return; // no such family: the save function rejects the score
        }
        bool descending = !config.TryGetProperty("score_descending", out JsonElement order) || order.GetInt32() == 1;
        string table = TablePrefix + score.GetProperty("ClientId").GetString() + "_" + score.GetProperty("GameId").GetString() + "_users";
        string combinedId = family + "-" + score.GetProperty("LeaderboardId").GetString();
        string user = score.GetProperty("UserId").GetString();
        int value = score.GetProperty("Score").GetInt32();

        if (!tables.TryGetValue(table, out var rows))
        {
            tables[table] = rows = new List<Dictionary<string, AttributeValue>>();
        }
        var row = rows.Find(r => r["leaderboard_family_combined_id"].S == combinedId && r["user_id"].S == user);
        if (row == null)
        {
            row = new Dictionary<string, AttributeValue>
            {
                { "leaderboard_family_combined_id", new AttributeValue { S = combinedId } },
                { "user_id", new AttributeValue { S = user } },
                { "is_deleted", new AttributeValue { N = "0" } }
            };
            rows.Add(row);
        }
        else if (descending ? value <= int.Parse(row["score"].N) : value >= int.Parse(row["score"].N))
        {
            return;
        }
        row["user_name"] = new AttributeValue { S = score.GetProperty("UserName").GetString() };
        row["provider"] = new AttributeValue { S = score.GetProperty("Provider").GetString() };
        row["score"] = new AttributeValue { N = value.ToString(CultureInfo.InvariantCulture) };
    }

    public static GetItemResponse GetItem(GetItemRequest request)
    {
        return WithTables(tables =>
        {
            var response = new GetItemResponse();
            // Only a games table gives an item, built from the request's game_id and the embedded
            // families. Any other table or key gives an empty item, whereas DynamoDB throws
            // ResourceNotFoundException for an unknown table.
            if (request.TableName.StartsWith(TablePrefix) && request.TableName.EndsWith("_games"))
            {
                response.Item["game_id"] = request.Key["game_id"];
                response.Item["families"] = new AttributeValue { S = Families };
            }
            return response;
        });
    }

    // Query on the leaderboard-family-score index: the rows of one family-leaderboard id, filtered, ordered by score.
    public static QueryResponse Query(QueryRequest request)
    {
        return WithTables(tables =>
        {
            // IndexName and ExclusiveStartKey are ignored, and all matches come back in one page
            // with an empty LastEvaluatedKey, whereas DynamoDB stops a page at 1 MB and returns
            // the key to continue from.
            var values = request.ExpressionAttributeValues;
            string[] key = request.KeyConditionExpression.Split(" = ");
            tables.TryGetValue(request.TableName, out var rows);
            var items = (rows ?? new List<Dictionary<string, AttributeValue>>())
                .Where(r => Same(r, key[0], values[key[1]]) && Matches(r, request.FilterExpression, values));
            Func<Dictionary<string, AttributeValue>, double> score = r => double.Parse(r["score"].N, CultureInfo.InvariantCulture);
            items = request.ScanIndexForward ? items.OrderBy(score) : items.OrderByDescending(score);
            return new QueryResponse { Items = items.ToList() };
        });
    }

    // The filter forms LeaderboardsManager builds: "a <> :v" and "a IN (:v1, :v2 )", joined by AND.
    static bool Matches(Dictionary<string, AttributeValue> row, string filter, Dictionary<string, AttributeValue> values)
    {
        foreach (string clause in string.IsNullOrEmpty(filter) ? new string[0] : filter.Split(" AND "))
        {
            int inAt = clause.IndexOf(" IN (");
            string[] notEqual = clause.Split("<>");
            if (inAt >= 0)
            {
                string name = clause.Substring(0, inAt).Trim();
                if (!clause.Substring(inAt + 5).TrimEnd(')', ' ').Split(',').Any(v => Same(row, name, values[v.Trim()])))
                {
                    return false;
                }
            }
            else if (notEqual.Length == 2)
            {
                if (Same(row, notEqual[0].Trim(), values[notEqual[1].Trim()]))
                {
                    return false;
                }
            }
            else
            {
                throw Invalid("ValidationException", "Invalid FilterExpression: " + clause);
            }
        }
        return true;
    }

    static bool Same(Dictionary<string, AttributeValue> row, string name, AttributeValue value)
    {
        return row.TryGetValue(name, out var a) && a.S == value.S && a.N == value.N;
    }
}
