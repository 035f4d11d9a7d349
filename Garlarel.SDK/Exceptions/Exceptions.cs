/*
 * Defines the exceptions the SDK raises. SDKException holds an API error body (error, description,
 * metadata) read by Newtonsoft.Json, plus an HTTP status that is set separately. The other
 * exceptions carry only a message. The ones in Requests carry nothing and signal a connection
 * failure by their type alone.
 */
using System;
using System.Net;

using Newtonsoft.Json;

namespace Garlarel.SDK.Exceptions
{
    public class SDKException : Exception
    {
        [JsonProperty(PropertyName = "error")]
        public string Error {get;set;}
        [JsonProperty(PropertyName = "description")]
        public string Description {get;set;}
        [JsonProperty(PropertyName = "metadata")]
        public object MetaData {get;set;}
        /// <summary>
        /// Excluded from JSON, so an error body deserialized into this class leaves it at its
        /// default value of 0.
        /// </summary>
        [JsonIgnore]
        public HttpStatusCode HttpStatusCode { get; set; }

        public SDKException() { }

        /// <summary>
        /// Description copies the message passed to the base class, so Message and the JSON
        /// description field start out equal.
        /// </summary>
        public SDKException(string description) : base(description)
        {  
            Description = description;        
        }

        public SDKException(string description, Exception innerException) : base(description, innerException)
        {  
            Description = description;        
        }
    }

    public class LoginException : Exception 
    {
        public LoginException(string message): base(message) {}
    }

    public class RefreshException : Exception 
    {
        public RefreshException(string message): base(message) {}
    }
    public class TransactionException : Exception 
    {
        public TransactionException(string msg) : base(msg) {}
    }
    public class RegisterException : Exception 
    {
        public RegisterException(string message): base(message) {}
    }
    public class TokenExpiredException: Exception {
        public TokenExpiredException(string message): base(message) {}
    }

    namespace Requests 
    {
        public class NoConnectionOnRequestException: Exception { }
        public class LostConnectionOnRequestException: Exception { }
        public class IOSocketException: Exception { }
    }
}
