/*
 * Exercises the game's AMF client. An AMFRequest's post data is read back field by field, and
 * parseResponse is checked for routing to the success or fail handler. A RemoteManager component
 * posts a call over HTTP to a one-shot local listener and hands on the decoded answer while engine
 * frames run.
 */
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Amf;
using UnityEngine;
using Xunit;

public class RemoteTests : GameTest
{
	[Fact]
	public void AnAmfCallIsWrittenAndItsAnswerHandedOn()
	{
		Play.Fresh();
		// A global header added here is written into the request's post data and read back below.
		AMFRequest.addGlobalHeader("data", false, Play.Object("userId", "u1", "userType", "mobi"));
		AMFRequest request = new AMFRequest("LiveService", "getLives", Play.Array(7, "en"));

		// The post data reads as version 3, one header, then one body whose target joins service
		// and method with a dot.
		AmfParser parser = new AmfParser(new MemoryStream(request.parsePostData()));
		Assert.Equal(3, parser.ReadInt16());
		Assert.Equal(1, parser.ReadInt16());
		AmfHeader header = AmfHeader.Read(parser);
		Assert.Equal("data", header.Name);
		Assert.Equal("mobi", Resolver.Resolve(header.Value, "userType"));
		Assert.Equal(1, parser.ReadInt16());
		AmfBody body = AmfBody.Read(parser);
		Assert.Equal("LiveService.getLives", body.Target);
		Assert.Equal(new object[] { 7, "en" }, ((Amf3Array)body.Content).DenseArray);

		object answer = null, failure = null;
		request.successHandler += data => answer = data;
		request.failHandler += error => failure = error;
		// Bytes with no error go to successHandler as an AMFResponse.
		request.parseResponse(Play.Answer(Play.Object("lives", 4.5)), null);
		Assert.Equal(4.5, Resolver.Resolve(((AMFResponse)answer).body.Content, "lives"));

		// A null body with an error string hands that string to failHandler unchanged, and three
		// bytes that don't decode also reach failHandler as a string.
		request.parseResponse(null, "404 Not Found");
		Assert.Equal("404 Not Found", failure);
		failure = null;
		request.parseResponse(new byte[] { 0, 3, 0 }, null);
		Assert.IsType<string>(failure);
	}

	[Fact]
	public void RemoteManagerPostsTheCallAndHandsTheAnswerOn()
	{
		Play.Fresh();
		HttpListener listener = new HttpListener();
		// The port follows the process id and lies between 18000 and 18999, so process 4321
		// listens on 18321.
		int port = 18000 + System.Environment.ProcessId % 1000;
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		string contentType = null;
		// Serves exactly one request on a worker thread. It skips the version, header and counts,
		// then answers with the body's target so the test can see what was called.
		Task server = Task.Run(() =>
		{
			HttpListenerContext context = listener.GetContext();
			contentType = context.Request.ContentType;
			AmfParser parser = new AmfParser(context.Request.InputStream);
			parser.ReadInt16();
			parser.ReadInt16();
			AmfHeader.Read(parser);
			parser.ReadInt16();
			AmfBody body = AmfBody.Read(parser);
			byte[] answer = Play.Answer(Play.Object("target", body.Target));
			context.Response.OutputStream.Write(answer, 0, answer.Length);
			context.Response.Close();
		});

		RemoteManager remote = new GameObject("remote").AddComponent<RemoteManager>();
		remote.AddHeader("Content-Type", "application/x-amf");
		remote.url = "http://127.0.0.1:" + port + "/gateway.php";
		AMFRequest request = new AMFRequest("StoreService", "purchaseItems", Play.Array());
		object answer = null;
		request.successHandler += data => answer = data;
		remote.Call(request);
		// The answer arrives only as engine frames run, so Play.Until steps them for at most 10 s.
		Play.Until(() => answer != null);
		listener.Stop();

		Assert.Equal("StoreService.purchaseItems", Resolver.Resolve(((AMFResponse)answer).body.Content, "target"));
		Assert.Equal("application/x-amf", contentType);
	}
}
