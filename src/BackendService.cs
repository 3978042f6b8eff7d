using System;
using System.IO;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// The game server's client: blocking HTTP with JSON at GeneralConfig.ServerUrl.
/// </summary>
public static class BackendService {
	public enum ErrorType { None, UserExists, NoConnection }

	private static HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };

	/// <summary>
	/// GET when body is null, else POST of the body as JSON. The answer is null on any error.
	/// </summary>
	public static JToken Request(string path, object body, out ErrorType error){
		try{
			HttpRequestMessage request = new HttpRequestMessage(body == null ? HttpMethod.Get : HttpMethod.Post, GeneralConfig.ServerUrl + path);
			if(body != null){
				request.Content = new StringContent(JsonConvert.SerializeObject(body));
			}
			HttpResponseMessage response = client.Send(request);
			string text = new StreamReader(response.Content.ReadAsStream()).ReadToEnd();
			error = response.IsSuccessStatusCode ? ErrorType.None : response.StatusCode == HttpStatusCode.Conflict ? ErrorType.UserExists : ErrorType.NoConnection;
			return error == ErrorType.None ? JToken.Parse(text) : null;
		}
		catch(Exception e){
			Debug.Log("BackendService: " + path + " failed: " + e.Message);
			error = ErrorType.NoConnection;
			return null;
		}
	}
}
