// Stand-in for the AWS SDK for Unity (Amazon, Amazon.Runtime, Amazon.CognitoIdentity): the configuration, credential
// and callback types. Credentials are plain; every request is answered by the LeaderboardServer stand-in.
using System;
using System.Net;
using UnityEngine;

namespace Amazon
{
    public class RegionEndpoint
    {
        public static RegionEndpoint USEast1 { get; } = new RegionEndpoint();
    }

    public static class AWSConfigs
    {
        public enum HttpClientOption
        {
            UnityWebRequest
        }

        public static HttpClientOption HttpClient { get; set; }
    }

    // Answers reach the main thread through StandIns.Engine.Later, so there is nothing to attach.
    public class UnityInitializer : MonoBehaviour
    {
        public static void AttachToGameObject(GameObject gameObject)
        {
        }
    }
}

namespace Amazon.Runtime
{
    public abstract class AWSCredentials
    {
    }

    public class ClientConfig
    {
        public RegionEndpoint RegionEndpoint { get; set; }
        public TimeSpan? Timeout { get; set; }
        public TimeSpan? ReadWriteTimeout { get; set; }
        public int MaxErrorRetry { get; set; }
    }

    public abstract class AmazonWebServiceRequest
    {
    }

    public abstract class AmazonWebServiceResponse
    {
        public HttpStatusCode HttpStatusCode { get; set; } = HttpStatusCode.OK;
    }

    public class AmazonServiceException : Exception
    {
        public AmazonServiceException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public string ErrorCode { get; set; }
        public HttpStatusCode StatusCode { get; set; }
    }

    public class AmazonServiceResult<TRequest, TResponse>
        where TRequest : AmazonWebServiceRequest
        where TResponse : AmazonWebServiceResponse
    {
        public AmazonServiceResult(TRequest request, TResponse response, Exception exception)
        {
            Request = request;
            Response = response;
            Exception = exception;
        }

        public TRequest Request { get; }
        public TResponse Response { get; }
        public Exception Exception { get; }
    }

    public delegate void AmazonServiceCallback<TRequest, TResponse>(AmazonServiceResult<TRequest, TResponse> result)
        where TRequest : AmazonWebServiceRequest
        where TResponse : AmazonWebServiceResponse;
}

namespace Amazon.CognitoIdentity
{
    using Amazon.Runtime;

    public class CognitoAWSCredentials : AWSCredentials
    {
        /// <summary>
        /// Ignores the pool id and region and fetches nothing, whereas the SDK's Cognito
        /// credentials obtain an identity and temporary keys from the pool.
        /// </summary>
        public CognitoAWSCredentials(string identityPoolId, RegionEndpoint region)
        {
        }

        /// <summary>
        /// Does nothing here; the SDK's Clear drops the cached identity id and credentials.
        /// </summary>
        public void Clear()
        {
        }
    }
}
