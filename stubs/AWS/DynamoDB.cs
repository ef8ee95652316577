// Stand-in for the AWS SDK for Unity, DynamoDB (Amazon.DynamoDBv2, Amazon.DynamoDBv2.Model): the callback-style
// GetItem and Query, answered on a later frame by the LeaderboardServer stand-in.
using System.Collections.Generic;
using Amazon.DynamoDBv2.Model;
using Amazon.Runtime;

namespace Amazon.DynamoDBv2
{
    public class AmazonDynamoDBClient
    {
        /// <summary>
        /// Credentials and region are ignored and nothing is sent to AWS, unlike the SDK client,
        /// which signs each request and sends it to DynamoDB.
        /// </summary>
        public AmazonDynamoDBClient(AWSCredentials credentials, RegionEndpoint region)
        {
        }

        public void GetItemAsync(GetItemRequest request, AmazonServiceCallback<GetItemRequest, GetItemResponse> callback)
        {
            LeaderboardServer.Answer(request, callback, LeaderboardServer.GetItem);
        }

        public void QueryAsync(QueryRequest request, AmazonServiceCallback<QueryRequest, QueryResponse> callback)
        {
            LeaderboardServer.Answer(request, callback, LeaderboardServer.Query);
        }
    }
}

namespace Amazon.DynamoDBv2.Model
{
    public class AttributeValue
    {
        public string S { get; set; }
        public string N { get; set; }
    }

    public class GetItemRequest : AmazonWebServiceRequest
    {
        public string TableName { get; set; }
        public Dictionary<string, AttributeValue> Key { get; set; }
    }

    public class GetItemResponse : AmazonWebServiceResponse
    {
        public Dictionary<string, AttributeValue> Item { get; set; } = new Dictionary<string, AttributeValue>();

        public bool IsItemSet
        {
            get { return Item.Count > 0; }
        }
    }

    public class QueryRequest : AmazonWebServiceRequest
    {
        public string TableName { get; set; }
        public string IndexName { get; set; }
        public string KeyConditionExpression { get; set; }
        public string FilterExpression { get; set; }
        public Dictionary<string, AttributeValue> ExpressionAttributeValues { get; set; }
        public Dictionary<string, AttributeValue> ExclusiveStartKey { get; set; }
        public bool ScanIndexForward { get; set; }
    }

    public class QueryResponse : AmazonWebServiceResponse
    {
        public List<Dictionary<string, AttributeValue>> Items { get; set; }
        public Dictionary<string, AttributeValue> LastEvaluatedKey { get; set; } = new Dictionary<string, AttributeValue>();
    }
}
