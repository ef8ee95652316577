// Stand-in for the AWS SDK for Unity, SNS (Amazon.SimpleNotificationService, .Model): the callback-style ListTopics
// and Publish, answered on a later frame by the LeaderboardServer stand-in.
using System.Collections.Generic;
using Amazon.Runtime;
using Amazon.SimpleNotificationService.Model;

namespace Amazon.SimpleNotificationService
{
    public class AmazonSimpleNotificationServiceConfig : ClientConfig
    {
    }

    public class AmazonSimpleNotificationServiceClient
    {
        /// <summary>
        /// Credentials and config are ignored, so the region, timeouts and MaxErrorRetry set on
        /// ClientConfig have no effect here, unlike in the SDK client.
        /// </summary>
        public AmazonSimpleNotificationServiceClient(AWSCredentials credentials, AmazonSimpleNotificationServiceConfig config)
        {
        }

        public void ListTopicsAsync(ListTopicsRequest request, AmazonServiceCallback<ListTopicsRequest, ListTopicsResponse> callback)
        {
            LeaderboardServer.Answer(request, callback, LeaderboardServer.ListTopics);
        }

        public void PublishAsync(PublishRequest request, AmazonServiceCallback<PublishRequest, PublishResponse> callback)
        {
            LeaderboardServer.Answer(request, callback, LeaderboardServer.Publish);
        }
    }
}

namespace Amazon.SimpleNotificationService.Model
{
    public class Topic
    {
        public string TopicArn { get; set; }
    }

    public class ListTopicsRequest : AmazonWebServiceRequest
    {
        public string NextToken { get; set; }
    }

    public class ListTopicsResponse : AmazonWebServiceResponse
    {
        public List<Topic> Topics { get; set; }
        public string NextToken { get; set; }
    }

    public class PublishRequest : AmazonWebServiceRequest
    {
        public string TopicArn { get; set; }
        public string Message { get; set; }
        public string MessageStructure { get; set; }
    }

    public class PublishResponse : AmazonWebServiceResponse
    {
        public string MessageId { get; set; }
    }
}
