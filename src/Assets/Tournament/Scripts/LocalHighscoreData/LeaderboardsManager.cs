/*
 * Submits scores by publishing a JSON message to an SNS topic and reads leaderboards by querying
 * DynamoDB. Awake checks the IDs, sets up the SDK for Unity and starts a paged ListTopics search
 * for the save topic; SubmitScore throws until that search succeeds. GetLeaderboard fetches the
 * game's item, picks the family settings, and ReadLeaderboards pages through the users index,
 * collecting records into a shared list before calling back once. Only one read runs at a time:
 * the stored callback marks it busy, and calls arriving meanwhile are stored, with the newest
 * replayed by ResetGetLeaderboard. After a successful publish, the sent message is parsed back and
 * handed to localHighscoreManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using Amazon;
using Amazon.CognitoIdentity;
using Amazon.Runtime;
using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.Model;
using Amazon.SimpleNotificationService;
using Amazon.SimpleNotificationService.Model;
using System.Net;
using Tournament.Scripts.LambdaFunctions;
using ThirdParty.Json.LitJson;

namespace Tournament.Scripts.LocalHighscoreData {



	/// <summary>
	/// The leaderboard read keeps its state in fields rather than parameters: the callback, cancel
	/// flag, friends queue and results list. A second read therefore cannot run alongside the first
	/// and is held in delayedleaderboardRequests instead.
	/// </summary>
	public class LeaderboardsManager : MonoBehaviour
	{

		

		//Internal update events
		[SerializeField]
		private Text StatusField;


		
		/// <summary>
		/// Receives scoreSuccessfullySubmitted after each successful publish; when it is null the
		/// success is only logged.
		/// </summary>
		public IScoreValidatorClass localHighscoreManager;



		//String fields
		[SerializeField]
		private string IdentityPoolId = string.Empty;
		/// <summary>
		/// ClientId and GameId must be non-empty or Awake throws. Both are sent with every score,
		/// and both form the table names, e.g. prefix + ClientId + "_games" and prefix + ClientId +
		/// "_" + GameId + "_users".
		/// </summary>
		[SerializeField]
		private string ClientId = string.Empty;
		[SerializeField]
		private string GameId = string.Empty;

		/// <summary>
		/// Holds the most recent text passed to WriteDebug.
		/// </summary>
		private string _lastMessage = string.Empty;
		/// <summary>
		/// Set by FinishLoadTopicArns to a topic ARN containing the save topic name; empty means
		/// none found yet. LoadTopicArns does not clear it, so a value found earlier stays and ends
		/// a later search after its first page.
		/// </summary>
		private string _lbSaveTopicArn = string.Empty;
		/// <summary>
		/// NextToken from the last ListTopics page. Empty means there is no further page to
		/// request.
		/// </summary>
		private string _lbSaveListToken = string.Empty;
		
		//Constant string fields
		private const string _LEADERBOARD_SAVE_TOPIC = "leaderboards_lambda_save";
		/// <summary>
		/// Shared start of both DynamoDB table names used below.
		/// </summary>
		private const string _LEADERBOARD_DYNDB_PREFIX = "lfg_stfj_leaderboards_";

		//Integer fields
		private int _lbGetLeaderboardFriendBatchSize = 50;

		//Structures
		public struct DelayedLeaderboardRequestInfo
		{
			/// <summary>
			/// Holds the arguments of a GetLeaderboard call made while another read was busy.
			/// ResetGetLeaderboard replays only the last one stored.
			/// </summary>
			public string leaderboard_id;
			public string leaderboard_family;
			public int starting_index;
			public int records_to_return;
			public string provider;
			public string[] friends;
			public GetLeaderboardCallback callback;
		}

		//Lists
		private List<DelayedLeaderboardRequestInfo> delayedleaderboardRequests;
		//Queues
		private Queue<string> _lbGetLeaderboardFriendsQueue = new Queue<string>();
		//ArrayLists
		private ArrayList _lbGetLeaderboardResultsList = new ArrayList();

		//Callbacks
		private GetLeaderboardCallback _lbGetLeaderboardCallback;

		//Misc fields
		private bool 				_lbGetLeaderboardCancelRequest;
		/// <summary>
		/// False while the topic search runs, true once the save topic ARN is known. SubmitScore
		/// throws while it is false, and loggedIn returns it.
		/// </summary>
		private bool _topicArnsLoaded;

		//AWS members
		private CognitoAWSCredentials 					_credentials;
		/// <summary>
		/// The clients are created on first use by the properties below and then kept for the
		/// component's lifetime.
		/// </summary>
		private AmazonSimpleNotificationServiceClient 	_snsClient;
		private AmazonDynamoDBClient 					_dyndbClient;

		/// <summary>
		/// Builds the Cognito credentials for the identity pool in US East 1 on first read. Clear
		/// is called on every read, but only the two client getters read this, each once when it
		/// builds its client.
		/// </summary>
		private CognitoAWSCredentials Credentials
		{
			get
			{
				WriteDebug("Credentials/get called for identity pool ID: " + IdentityPoolId);
				if (_credentials == null)
				{
					_credentials = new CognitoAWSCredentials(
						IdentityPoolId, // Identity Pool ID
						RegionEndpoint.USEast1 // Region
						);
				}
				_credentials.Clear();
				WriteDebug("Credentials received.");
				return _credentials;
			}
		}
		/// <summary>
		/// With MaxErrorRetry at 0, a failed publish or ListTopics call is reported at once instead
		/// of being retried. Calls time out after 30 seconds overall and 10 seconds per read or
		/// write.
		/// </summary>
		private AmazonSimpleNotificationServiceClient SNSClient
		{
			get
			{
				if (_snsClient == null)
				{
					_snsClient = new AmazonSimpleNotificationServiceClient(Credentials,
						new AmazonSimpleNotificationServiceConfig()
						{
							RegionEndpoint = RegionEndpoint.USEast1,
							Timeout = TimeSpan.FromSeconds(30.0),
							ReadWriteTimeout = TimeSpan.FromSeconds(10.0),
							MaxErrorRetry = 0
						});
					WriteDebug("SNS Client Created.");
				}
				return _snsClient;
			}
		}
		/// <summary>
		/// Uses the default client settings apart from the region, so DynamoDB calls keep the SDK's
		/// own retry behaviour.
		/// </summary>
		private AmazonDynamoDBClient DynDBClient
		{
			get
			{
				if (_dyndbClient == null)
				{
					_dyndbClient = new AmazonDynamoDBClient(Credentials,RegionEndpoint.USEast1);
					WriteDebug("Dynamo DB Client Created.");
				}
				return _dyndbClient;
			}
		}

		

		

		//-------------------------------------------------------------
		// Unity Methods
		//-------------------------------------------------------------
		void Awake ()
		{
			//Run some validations.
			if (ClientId.Length == 0)
			{
				// A missing ID stops Awake here, before the SDK setup and topic search below run.
				throw new LeaderboardsManagerException("Client ID has not been specified for the Leaderboards Manager.");
			}
			if (GameId.Length == 0)
			{
				throw new LeaderboardsManagerException("Game ID has not been specified for the Leaderboards Manager.");
			}



			//Initialize Unity for threading.
			WriteDebug("Initializing Unity...");
			// Attaches the SDK's Unity initializer, which the async calls below rely on, and sends
			// HTTP through UnityWebRequest.
			UnityInitializer.AttachToGameObject(this.gameObject);
			AWSConfigs.HttpClient = AWSConfigs.HttpClientOption.UnityWebRequest;

			//Initialize delayed leaderboard request list
			delayedleaderboardRequests = new List<DelayedLeaderboardRequestInfo>();

			WriteDebug("Finding topics...");
			// Starts the first topic search through the resume handler. The same search runs again
			// on every resume, and _topicArnsLoaded stays false until it completes.
			OnApplicationPause(false);
		}

		/// <summary>
		/// Unity calls this with false when the app resumes. Re-listing topics then repeats the
		/// initialization.
		/// </summary>
		void OnApplicationPause(bool pauseStatus)
		{
			if (!pauseStatus)
			{
				LoadTopicArns();
			}
		}

		void Update ()
		{

		}

		/// <summary>
		/// Sends a random score from 1 to 799, since Next excludes its upper bound. Only validation
		/// errors are caught here; publish failures surface later in FinishPublishScore.
		/// </summary>
		public void TestSubmit()
		{
			WriteDebug("TestSubmit called!");
			try
			{
				SubmitScore("board123",
				            "low_score",
				            "testuser54",
				            "Test User 54",
				            "iOS",
				            new System.Random().Next(1,800));
			}
			catch (LeaderboardsManagerException lbex)
			{
				WriteDebug("TestSubmit call failed to submit due to an error: " + lbex.Message);
			}
		}

		public void TestGet()
		{
			WriteDebug("TestGet called!");
			// Asks for positions 1 to 5 across all providers and logs each returned record.
			GetLeaderboard("board123",
			               "low_score",
			               1,
			               5,
			               "ALL",
			               null,
				delegate(LeaderboardResults results)
				{
					WriteDebug("GetLeaderboard callback called!");
					bool success = results.Success;
					string message = results.Message;
					ArrayList recList = results.Records;

					WriteDebug((success ? "Success received" : "Failed!") + " with message: " + message);
					int recordCount = 0;
					foreach (object obj in recList)
					{
						++recordCount;
						LeaderboardRecord record = (LeaderboardRecord)obj;
						WriteDebug("Record " + recordCount.ToString() + ": " + record.UserName + " - " + record.Score.ToString());
					}
				}
			);
		}

		public void FriendsTest()
		{
			WriteDebug("FriendsTest called!");
			// Limits the same read to these four user IDs, which BuildQueryRequest turns into a
			// user_id IN filter.
			string[] friendlist = { "testuser55", "testuser54", "testuser56", "testuser000" };
			GetLeaderboard("board123",
			               "low_score",
			               1,
			               5,
			               "ALL",
			               friendlist,
				delegate(LeaderboardResults results)
				{
					WriteDebug("GetLeaderboard callback called!");
					bool success = results.Success;
					string message = results.Message;
					ArrayList recList = results.Records;
					
					WriteDebug((success ? "Success received" : "Failed!") + " with message: " + message);
					int recordCount = 0;
					foreach (object obj in recList)
					{
						++recordCount;
						LeaderboardRecord record = (LeaderboardRecord)obj;
						WriteDebug("Record " + recordCount.ToString() + ": " + record.UserName + " - " + record.Score.ToString());
					}
				}
			);
		}

		//-------------------------------------------------------------
		// Submit Score Methods
		//-------------------------------------------------------------
		public void SubmitScore(string leaderboard,
		                        string leaderboard_family,
		                        string userId,
		                        string userName,
		                        string provider,
		                        int score)
		{
			//Check parameters first before proceeding
			if (string.IsNullOrEmpty(leaderboard))
			{
				throw new LeaderboardsManagerException("Leaderboard ID was not passed to LeaderboardsManager::SubmitScore.");
			}
			if (string.IsNullOrEmpty(leaderboard_family))
			{
				throw new LeaderboardsManagerException("Leaderboard Family was not passed to LeaderboardsManager::SubmitScore.");
			}
			if (string.IsNullOrEmpty(userId))
			{
				throw new LeaderboardsManagerException("User ID was not passed to LeaderboardsManager::SubmitScore.");
			}
			if (string.IsNullOrEmpty(userName))
			{
				throw new LeaderboardsManagerException("User Name was not passed to LeaderboardsManager::SubmitScore.");
			}
			else if (string.IsNullOrEmpty(provider))
			{
				throw new LeaderboardsManagerException("User Type was not passed to LeaderboardsManager::SubmitScore.");
			}
			// Checked after the arguments, so missing arguments are reported first. Without the
			// topic ARN there is nowhere to publish.
			if (!_topicArnsLoaded)
			{
				throw new LeaderboardsManagerException("Topic ARNs not loaded in the LeaderboardsManager.");
			}

			WriteDebug("Preparing to publish...");
			// The publish is asynchronous, so returning from here does not mean the score was
			// stored. The outcome is handled in FinishPublishScore.
			PublishScore(leaderboard, leaderboard_family, new LeaderboardRecord(userId, userName, score, provider));


		}

		/// <summary>
		/// Reports only whether the save topic was found; it says nothing about a user session.
		/// </summary>
		public bool loggedIn()
		{
			return this._topicArnsLoaded;
		}

		//change a string to a validation object and pass it to local highscore list via the score validator
		void SendCallBackSuccessfulMessage(string message)
		{
			// The input is the envelope from PublishScore, e.g. { "default":
			// "{\"ClientId\":\"c\",...,\"Score\":42}" }. Removing backslashes, quotes, braces,
			// spaces and "default:" leaves
			// "ClientId:c,GameId:g,LeaderboardId:board123,...,Score:42". This only round-trips
			// values that contain none of those characters, nor commas or colons.
			message = message.Replace ("\\","");
			message = message.Replace("\"", "");
			message = message.Replace("}", "");
			message = message.Replace("{", "");
			message = message.Replace (" ", "");
			message = message.Replace ("default:", "");
			ScoreValidationObject scorObj = new ScoreValidationObject ();
			string[] result = message.Split (new [] { ',' });
			// Each piece such as "Score:42" splits into key and value. Only the four keys below
			// are read; ClientId, GameId, UserName and Provider are ignored.
			foreach (string s in result) {
				string[] ss = s.Split (new [] { ':' });

				if (ss[0] == "LeaderboardId"){
					scorObj.leaderboard_id = ss[1];
				}else if (ss[0] == "LeaderboardFamily"){
					scorObj.leaderboard_family = ss[1];
				}else if (ss[0] == "UserId"){
					scorObj.user_id = ss[1];
				}else if (ss[0] == "Score"){
					// Convert.ToInt32 reads the number back, e.g. "42" becomes 42.
					scorObj.score = System.Convert.ToInt32 (ss[1]);
				}
			}
			// Without a local highscore list, the success is only logged.
			if (localHighscoreManager != null) {
				Debug.Log ("alerting successful posting");
				//send data to local highscore list
				localHighscoreManager.scoreSuccessfullySubmitted (scorObj);
			} else {
				Debug.Log ("no local highscorelist to alert successful posting to");
			}
		}

		/// <summary>
		/// With MessageStructure "json", SNS expects the message to be a JSON object with a
		/// "default" string. The record JSON is therefore escaped and embedded as that string.
		/// </summary>
		void PublishScore(string leaderboardId, string leaderboardFamily, LeaderboardRecord record)
		{
			string recordJson = JsonMapper.ToJson(new
			                                      {
														ClientId = this.ClientId,
														GameId = this.GameId,
			                                      		LeaderboardId = leaderboardId,
			                                      		LeaderboardFamily = leaderboardFamily,
			                                      		UserId = record.UserId,
			                                      		UserName = record.UserName,
			                                      		Provider = record.Provider,
			                                      		Score = record.Score
			                                      });
			//Escaping the Lambda function string so weird characters don't break the parsing.
			string publishMsg = "{ \"default\": \"" + recordJson.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\" }";
			// Backslashes are escaped before quotes. Reversing the order would double the
			// backslashes just added in front of each quote.
			WriteDebug("Publish Message = " + publishMsg);
			WriteDebug("Before Publish Call...");
			PublishRequest pubReq = new PublishRequest()
			{
				TopicArn = this._lbSaveTopicArn,
				Message = publishMsg,
				MessageStructure = "json"
			};
			// FinishPublishScore receives the result. That result carries this request, whose
			// Message is what gets parsed on success.
			SNSClient.PublishAsync(pubReq, FinishPublishScore);
			WriteDebug("Publish Call Initiated.");


		}


		/// <summary>
		/// Every failure path below throws from inside the SDK callback, so neither SubmitScore's
		/// caller nor localHighscoreManager is told of it.
		/// </summary>
		void FinishPublishScore(AmazonServiceResult<PublishRequest, PublishResponse> result)
		{
			if (result.Exception != null)
			{
				

				WriteDebug("PublishAsync call encountered an exception!");
				AmazonServiceException awsEx = null;
				try
				{
					// A failure that is not an AmazonServiceException makes this cast throw; it is
					// wrapped and rethrown in the catch.
					awsEx = (AmazonServiceException)result.Exception;
					WriteDebug("PublishAsync call failed due to an error: " + awsEx.ErrorCode + " - " + awsEx.Message + " - " + awsEx.StatusCode.ToString());
				}
				catch (Exception ex)
				{
					WriteDebug("Failed to cast AmazonServiceException due to an error: " + ex.Message);
					throw new LeaderboardsManagerException("Unable to determine exception from PublishAsync call.", ex);
				}
				Exception baseEx = awsEx.InnerException;
				// Compares the exact type, so only a WebException itself, not a subclass, is
				// reported as a network error.
				if (baseEx != null && baseEx.GetType() == typeof(WebException))
				{
					throw new LeaderboardsManagerException("PublishAsync failed due to a network error.", baseEx);
				}
				else
				{
					throw new LeaderboardsManagerException("Unable to publish score to leaderboards system due to an error.", awsEx);
				}
			}

			//If no exceptions, then just proceed.
			PublishResponse response = result.Response;
			WriteDebug("Publisher call completed: " + response.HttpStatusCode.ToString() + " - " + response.MessageId);

			// Parses the message that was sent, not the response. The response only adds a status
			// code and MessageId.
			SendCallBackSuccessfulMessage (result.Request.Message);
		}




		//-------------------------------------------------------------
		// Initialization Methods
		//-------------------------------------------------------------
		private void LoadTopicArns()
		{
			WriteDebug("Starting ListTopics process...");
			// Blocks SubmitScore until the search below finds the topic again. The first request
			// has no NextToken, so listing starts at page one.
			this._topicArnsLoaded = false;
			SNSClient.ListTopicsAsync(new ListTopicsRequest(), FinishLoadTopicArns);
		}

		/// <summary>
		/// Handles one ListTopics page and requests the next until the save topic is found.
		/// Example: page 1 has no match and NextToken "t1", so page 2 is requested; page 2 matches,
		/// paging stops and _topicArnsLoaded becomes true.
		/// </summary>
		private void FinishLoadTopicArns(AmazonServiceResult<ListTopicsRequest, ListTopicsResponse> result)
		{
			if (result.Exception != null)
			{
				WriteDebug("ListTopicsAsync call encountered an exception!");
				AmazonServiceException awsEx = null;
				try
				{
					awsEx = (AmazonServiceException)result.Exception;
					WriteDebug("ListTopicsAsync call failed due to an error: " + awsEx.ErrorCode + " - " + awsEx.Message + " - " + awsEx.StatusCode.ToString());
				}
				catch (Exception ex)
				{
					WriteDebug("Failed to cast AmazonServiceException due to an error: " + ex.Message);
					throw new LeaderboardsManagerException("Unable to determine exception from ListTopicsAsync call.", ex);
				}
				Exception baseEx = awsEx.InnerException;
				if (baseEx != null && baseEx.GetType() == typeof(WebException))
				{
					throw new LeaderboardsManagerException("ListTopicsAsync failed due to a network error.", baseEx);
				}
				else
				{
					throw new LeaderboardsManagerException("Unable to access leaderboards system due to an error.", awsEx);
				}
			}

			//If no exceptions, then just proceed.
			WriteDebug("Received list of topics to process...");
			ListTopicsResponse response = result.Response;
			foreach (Topic topic in response.Topics)
			{
				WriteDebug("Searching for Topic ARNS: " + topic.TopicArn);
				if (!string.IsNullOrEmpty(topic.TopicArn))
				{
					// This is a substring match, so any ARN containing the name counts. Each later
					// match in the same page overwrites the earlier one.
					if (topic.TopicArn.Contains(_LEADERBOARD_SAVE_TOPIC))
					{
						this._lbSaveTopicArn = topic.TopicArn;
					}
				}
			}

			//Do next call to get list of topics
			if (!string.IsNullOrEmpty(response.NextToken))
			{
				this._lbSaveListToken = response.NextToken;
			}
			else
			{
				this._lbSaveListToken = string.Empty;
			}

			//Cancel request, no point to continue to list topics. Found what we need.
			if (this._lbSaveTopicArn.Length > 0)
			{
				this._lbSaveListToken = string.Empty;
			}

			//Call it again for the next set of topics in the list
			if (this._lbSaveListToken.Length > 0)
			{
				// Re-enters this method through the callback for the next page, with the same
				// error handling.
				SNSClient.ListTopicsAsync(new ListTopicsRequest() { NextToken = this._lbSaveListToken }, FinishLoadTopicArns);
			}
			else //If the save topic ARN is still empty, there is a problem!
			{
				if (this._lbSaveTopicArn.Length == 0)
				{
					// No more pages and still no ARN. _topicArnsLoaded stays false, so SubmitScore
					// keeps throwing.
					throw new LeaderboardsManagerException("Unable to find leaderboard system endpoints.");
				}
				WriteDebug("Found topic ARN: " + this._lbSaveTopicArn);
				this._topicArnsLoaded = true;
				WriteDebug("Leaderboards initialization complete.");
			}
		}



		//-------------------------------------------------------------
		// Get Leaderboard Methods
		//-------------------------------------------------------------
		public void GetLeaderboard(string leaderboard_id,
		                           string leaderboard_family,
		                           int starting_index = 1,
		                           int records_to_return = 20,
		                           string provider = "ALL",
		                           string[] friends = null,
			GetLeaderboardCallback callback = null)
		{
			// Argument errors here go to the callback instead of being thrown, unlike SubmitScore.
			// Without a callback the call just returns.
			if (string.IsNullOrEmpty(leaderboard_id))
			{
				if (callback != null)
				{
					callback(new LeaderboardResults(false, "Leaderboard ID was not passed to LeaderboardsManager::GetLeaderboard.", null));
				}
				return;
			}
			if (string.IsNullOrEmpty(leaderboard_family))
			{
				if (callback != null)
				{
					callback(new LeaderboardResults(false, "Leaderboard Family was not passed to LeaderboardsManager::GetLeaderboard.", null));
				}
				return;
			}

			// A set callback means a read is running. The new request is stored and the running
			// read cancelled; it notices the flag at its next check, skips its own callback and
			// calls ResetGetLeaderboard, which starts the newest stored request.
			if (_lbGetLeaderboardCallback != null)
			{
				DelayedLeaderboardRequestInfo requestInfo = new DelayedLeaderboardRequestInfo();
				requestInfo.leaderboard_id = leaderboard_id;
				requestInfo.leaderboard_family = leaderboard_family;
				requestInfo.starting_index = starting_index;
				requestInfo.records_to_return = records_to_return;
				requestInfo.provider = provider;
				requestInfo.friends = friends;
				requestInfo.callback = callback;
				this.delayedleaderboardRequests.Add(requestInfo);
				CancelGetLeaderboard();
				return;
			}
			else if (_lbGetLeaderboardCancelRequest)
			{
				DelayedLeaderboardRequestInfo requestInfo = new DelayedLeaderboardRequestInfo();
				requestInfo.leaderboard_id = leaderboard_id;
				requestInfo.leaderboard_family = leaderboard_family;
				requestInfo.starting_index = starting_index;
				requestInfo.records_to_return = records_to_return;
				requestInfo.provider = provider;
				requestInfo.friends = friends;
				requestInfo.callback = callback;
				this.delayedleaderboardRequests.Add(requestInfo);
				return;
			}

			//Validations
			if (starting_index < 1)
			{
				starting_index = 1;
			}
			if (records_to_return <= 0)
			{
				records_to_return = 20;
			}
			if (string.IsNullOrEmpty(provider))
			{
				provider = "ALL";
			}

			//Begin request
			GetItemRequest itemRequest = new GetItemRequest()
			{
				TableName = _LEADERBOARD_DYNDB_PREFIX + ClientId + "_games",
				Key = new Dictionary<string, AttributeValue>
				{
					{ "game_id", new AttributeValue { S = GameId } }
				}
			};
			// Set before the async call, so any GetLeaderboard arriving during the request sees
			// the read as busy. A read started with no callback is not marked busy, and
			// StartReadLeaderboards rejects it.
			_lbGetLeaderboardCallback = callback;
			_lbGetLeaderboardCancelRequest = false;
			// Failures in the GetItem call or in StartReadLeaderboards' checks are reported
			// through the callback and followed by a reset. Errors raised in the later query
			// callbacks are outside this try.
			DynDBClient.GetItemAsync(itemRequest,
				delegate(AmazonServiceResult<GetItemRequest, GetItemResponse> get_result)
				{
					if (get_result.Exception != null)
					{
						_lbGetLeaderboardCallback?.Invoke(new LeaderboardResults(false, "Failed to retrieve leaderboard details due to a data error.", null));
						ResetGetLeaderboard();
						return;
					}

					GetItemResponse response = get_result.Response;
					try
					{
						StartReadLeaderboards(leaderboard_id,
						                      leaderboard_family,
						                      starting_index,
						                      records_to_return,
						                      provider,
						                      friends,
						                      response);
					}
					catch (Exception ex)
					{
						Debug.LogException(ex);
						_lbGetLeaderboardCallback?.Invoke(new LeaderboardResults(false, ex.Message, null));
						ResetGetLeaderboard();
						return;
					}
				}
			);
		}

		private void StartReadLeaderboards (string leaderboard_id,
		                                    string leaderboard_family,
		                                    int starting_index,
		                                    int records_to_return,
		                                    string provider,
		                                    string[] friends = null,
		                                    GetItemResponse get_response = null)
		{
			if (string.IsNullOrEmpty(leaderboard_id))
			{
				throw new LeaderboardsManagerException("Leaderboard ID was not passed to StartReadLeaderboards.");
			}
			if (string.IsNullOrEmpty(leaderboard_family))
			{
				throw new LeaderboardsManagerException("Leaderboard Family was not passed to StartReadLeaderboards.");
			}
			if (_lbGetLeaderboardCallback == null)
			{
				throw new LeaderboardsManagerException("GetLeaderboard callback was not found in StartReadLeaderboards.");
			}
			if (_lbGetLeaderboardCancelRequest)
			{
				ResetGetLeaderboard();
				return;
			}

			//Validations
			if (starting_index < 1)
			{
				starting_index = 1;
			}
			if (records_to_return < 1)
			{
				records_to_return = 1;
			}
			else if (records_to_return > 100000)
			{
				records_to_return = 100000;
			}
			if (string.IsNullOrEmpty(provider))
			{
				provider = "ALL";
			}


			//Get details from response
			if (get_response == null)
			{
				throw new LeaderboardsManagerException("Null response received by StartReadLeaderboards.");
			}
			// A new list per read keeps the list already handed to an earlier callback from being
			// changed.
			_lbGetLeaderboardResultsList = new ArrayList();
			// No item for this game_id means no settings, so the read fails here.
			if (get_response.IsItemSet)
			{
				Dictionary<string, AttributeValue> item = get_response.Item;
				string serial_families = (item.ContainsKey("families") ? item["families"].S : string.Empty);
				List<LeaderboardConfig> families = ThirdParty.Json.LitJson.JsonMapper.ToObject<List<LeaderboardConfig>>(serial_families);
				LeaderboardConfig config = null;
				// The first configuration whose family_id equals the requested family is used.
				foreach (LeaderboardConfig input in families)
				{
					if (input.family_id == leaderboard_family)
					{
						config = input;
						break;
					}
				}
				if (config == null)
				{
					throw new LeaderboardsManagerException("Settings do not exist for that leaderboard family.");
				}
				WriteDebug("Leaderboard ID = " + leaderboard_id);
				// The request's leaderboard ID is written into this freshly parsed config so that
				// BuildQueryRequest can form the key.
				config.leaderboard_id = leaderboard_id;
				WriteDebug("score_descending = " + config.score_descending.ToString());

				//Friends list assignment
				if (friends != null && friends.Length > 0)
				{
					WriteDebug("Friends list found...queuing list of " + friends.Length.ToString() + " friend(s).");
					this._lbGetLeaderboardFriendsQueue.Clear();
					foreach (string friend in friends)
					{
						this._lbGetLeaderboardFriendsQueue.Enqueue(friend);

					}
				}


				//Build query request for leaderboard
				QueryRequest qRequest = BuildQueryRequest(config);


				//Send off query request
				if (_lbGetLeaderboardCancelRequest)
				{
					ResetGetLeaderboard();
					return;
				}
				DynDBClient.QueryAsync(qRequest,
					delegate (AmazonServiceResult<QueryRequest, QueryResponse> result)
					{
						if (result.Exception != null)
						{
							// Reports the failure and resets, then throws from inside the SDK
							// callback.
							_lbGetLeaderboardCallback(new LeaderboardResults(false, "Read leaderboards query failed due to a data error.", null));
							ResetGetLeaderboard();
							throw new LeaderboardsManagerException("Read leaderboards query failed due to a data error.", result.Exception);
						}

						QueryResponse response = result.Response;
						WriteDebug("ReadLeaderboards being called for the first time!");
						// The first page starts counting from 0, so the first item read is
						// position 1.
						ReadLeaderboards(qRequest, starting_index, records_to_return, 0, config, friends, response);
					}
				);
			}
			else
			{
				throw new LeaderboardsManagerException("Invalid object received for leaderboard details pull.");
			}
		}

		/// <summary>
		/// Queries the users table through its family-score index for the key
		/// "&lt;family&gt;-&lt;leaderboard&gt;", e.g. "low_score-board123". A score_descending of 1
		/// reads highest scores first; any other value reads lowest first.
		/// </summary>
		private QueryRequest BuildQueryRequest(LeaderboardConfig config)
		{
			string leaderboard_family_id = config.family_id;
			string leaderboard_id = config.leaderboard_id;
			QueryRequest qRequest = new QueryRequest()
			{
				TableName = _LEADERBOARD_DYNDB_PREFIX + ClientId + "_" + GameId + "_users",
				IndexName = "leaderboard-family-score-index",
				KeyConditionExpression = "leaderboard_family_combined_id = :v_cid",
				ScanIndexForward = (config.score_descending == 1 ? false : true), //Use true for ascending order, false for descending order
				FilterExpression = "is_deleted <> :one", //This condition cleans out holes in query results due to deleted rows in the db (Since tables must del & recreate with index names unfortunately)
				ExpressionAttributeValues = new Dictionary<string, AttributeValue>
				{
					{ ":one", new AttributeValue { N = "1" } },
					{ ":v_cid", new AttributeValue { S =  leaderboard_family_id + "-" + leaderboard_id } }
				}
			};

			//Friends-query support, ignores already-reviewed non-matching friends
			if (_lbGetLeaderboardFriendsQueue.Count > 0)
			{
				// Takes up to 50 friends per query. Example: 120 friends give batches of 50, 50
				// and 20 across three queries.
				int batchSize = _lbGetLeaderboardFriendsQueue.Count > _lbGetLeaderboardFriendBatchSize ? _lbGetLeaderboardFriendBatchSize : _lbGetLeaderboardFriendsQueue.Count;
				qRequest.FilterExpression = qRequest.FilterExpression + " AND user_id IN (";
				// Builds placeholders :val1 to :valN. With four friends the filter becomes
				// "is_deleted <> :one AND user_id IN (:val1, :val2, :val3, :val4 )".
				for (int i = 1; i <= batchSize; ++i)
				{
					string friend = _lbGetLeaderboardFriendsQueue.Dequeue();
					string valFriend = ":val" + i.ToString();
					qRequest.FilterExpression = qRequest.FilterExpression + (i > 1 ? ", " : string.Empty) + valFriend;
					qRequest.ExpressionAttributeValues.Add(valFriend, new AttributeValue { S = friend });
				}
				qRequest.FilterExpression = qRequest.FilterExpression + " )";
				WriteDebug("BuildQueryRequest: " + qRequest.FilterExpression);
			}
			return qRequest;
		}
		

		/// <summary>
		/// Handles one query page and re-enters itself through the query callback until the window
		/// is filled or nothing is left. current_index counts the items seen so far across all
		/// pages and batches.
		/// </summary>
		private void ReadLeaderboards (QueryRequest request,
		                              int starting_index = 1,
		                              int records_to_return = 20,
		                              int current_index = 0,
		                              LeaderboardConfig config = null,
		                              string[] friends = null,
		                              QueryResponse response = null)
		{
			if (response == null)
			{
				throw new LeaderboardsManagerException("Null response received by ReadLeaderboards.");
			}
			if (_lbGetLeaderboardCallback == null)
			{
				throw new LeaderboardsManagerException("GetLeaderboard callback was not found in StartReadLeaderboards.");
			}

			//Cancel request
			if (_lbGetLeaderboardCancelRequest)
			{
				ResetGetLeaderboard();
				return;
			}


			//Grab last evaluated key (For stepping through a query incrementally)
			Dictionary<string, AttributeValue> lastEvaluatedKey = (response.LastEvaluatedKey != null && response.LastEvaluatedKey.Count > 0 ? response.LastEvaluatedKey : null);
			WriteDebug("ReadLeaderboards called - current index = " + current_index.ToString() + " | Response items = " + response.Items.Count.ToString());

			//Grab leaderboard data (Max 100 records per data request)
			foreach (Dictionary<string, AttributeValue> item in response.Items)
			{
				//Increment index tracking
				++current_index;
				WriteDebug("Current Index = " + current_index.ToString() + " : " + starting_index.ToString() + " + " + records_to_return.ToString());

				//Only take and return the desired array segment
				//Proceed if current record is the first record to return or greater than that record value
				if (current_index >= starting_index)
				{
					//Stop once we have the desired array segment
					if (current_index >= (starting_index + records_to_return))
					{
						break;
					}

					//Still here? Add the record to the results list!
					LeaderboardRecord record = new LeaderboardRecord();
					record.UserId = (item.ContainsKey("user_id") ? item["user_id"].S : string.Empty);
					record.UserName = (item.ContainsKey("user_name") ? item["user_name"].S : string.Empty);
					// Scores are DynamoDB numbers stored as strings. Parsing them as int requires
					// whole values within int range.
					record.Score = (item.ContainsKey("score") ? int.Parse(item["score"].N) : 0);
					record.Provider = (item.ContainsKey("provider") ? item["provider"].S : string.Empty);
					this._lbGetLeaderboardResultsList.Add(record);
				}
			}


			//Iterate query over data if necessary
			if (current_index < (starting_index + (records_to_return - 1)))
			{
				//Assign last evaluated key to request (Used with paging queries)
				//If the last query result is null or no items are returned and haven't reached the last queried index, there is no more results left to pull.
				bool recallQuery = false;
				if (lastEvaluatedKey != null)
				{
					// Continues the same query from where the page ended, reusing this request
					// object.
					request.ExclusiveStartKey = lastEvaluatedKey;
					if (_lbGetLeaderboardCancelRequest)
					{
						ResetGetLeaderboard();
						return;
					}
					recallQuery = true;
				}
				else if (_lbGetLeaderboardFriendsQueue.Count > 0)
				{
					request = BuildQueryRequest(config);
					recallQuery = true;
				}

				if (recallQuery)
				{
					DynDBClient.QueryAsync(request,
						delegate (AmazonServiceResult<QueryRequest, QueryResponse> result)
						{
							if (result.Exception != null)
							{
								// Passes along the records gathered so far with the failure, then
								// resets and throws.
								_lbGetLeaderboardCallback(new LeaderboardResults(false, "Query failed due to a data error.", this._lbGetLeaderboardResultsList));
								ResetGetLeaderboard();
								throw new LeaderboardsManagerException("Query failed due to a data error.", result.Exception);
							}

							ReadLeaderboards(request, starting_index, records_to_return, current_index, config, friends, result.Response);
						}
					);
					// Returning here prevents the callback from running before the last page
					// arrives.
					return; //Break out because we don't want to write the data out until we've got the list read fully first.
				}
			}

			//Done pulling data, write it out now!
			WriteDebug("ReadLeaderboards: Results count = " + this._lbGetLeaderboardResultsList.Count.ToString());
			// A GetLeaderboard made from inside this callback still sees the read as busy and is
			// stored. The reset below then starts it.
			if (_lbGetLeaderboardCallback != null)
			{
				_lbGetLeaderboardCallback(new LeaderboardResults(true, string.Empty, this._lbGetLeaderboardResultsList));
			}
			ResetGetLeaderboard();
		}

		/// <summary>
		/// Only sets the flag. The running read stops at its next check without calling its
		/// callback.
		/// </summary>
		public void CancelGetLeaderboard()
		{
			this._lbGetLeaderboardCancelRequest = true;
		}

		/// <summary>
		/// Clears the read state, then starts the most recently stored request, if any.
		/// </summary>
		public void ResetGetLeaderboard()
		{
			_lbGetLeaderboardCancelRequest = false;
			_lbGetLeaderboardCallback = null;
			_lbGetLeaderboardFriendsQueue.Clear();

			if (this.delayedleaderboardRequests.Count == 0)
			{
				return;
			}
			// The last entry is the newest request.
			int index = this.delayedleaderboardRequests.Count - 1;
			this.GetLeaderboard(	this.delayedleaderboardRequests[index].leaderboard_id,
			                    	this.delayedleaderboardRequests[index].leaderboard_family,
			                    	this.delayedleaderboardRequests[index].starting_index,
			                     	this.delayedleaderboardRequests[index].records_to_return,
			                    	this.delayedleaderboardRequests[index].provider,
			                     	this.delayedleaderboardRequests[index].friends,
			                     	this.delayedleaderboardRequests[index].callback);
			// Runs after the replayed call has started its async request. All older stored
			// requests are dropped without their callbacks being called.
			this.delayedleaderboardRequests.Clear();
		}

		

		//-------------------------------------------------------------
		// Misc Methods
		//-------------------------------------------------------------
		private void WriteDebug(string message)
		{
			// The Unity object test skips the label when none is assigned or it has been
			// destroyed.
			_lastMessage = message;
			if (StatusField) {
				StatusField.text = "DEBUG: " + _lastMessage;
			}
		}

	}

	/// <summary>
	/// A plain serializable record of one local score.
	/// </summary>
	[Serializable]
	public class LocalHighscore
	{
		
		/// <summary>
		/// rank starts at -1 and data starts empty; posted is true unless false is passed.
		/// </summary>
		public LocalHighscore(int score, string name, string platform, bool posted = true) {
			this.posted = posted;
			this.score = score;
			this.name = name;
			this.platform = platform;
			this.rank = -1;
			this.data = string.Empty;
		}
		
		public int score;
		public bool posted;
		public string name;
	
		public string platform;
		public int rank;
		public string data;
	}
}
