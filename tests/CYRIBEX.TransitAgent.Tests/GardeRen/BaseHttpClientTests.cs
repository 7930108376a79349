/*
 * Drives BaseHttpClient through a stub handler that records the outgoing request and answers with
 * a chosen status and a fixed JSON body, so nothing goes over the network. The unit of work comes
 * from a scope of the GardeRenFixture services. The signature fields are prepared by SignService
 * from a message with one signature. Each case checks the thrown status or the returned body, then
 * the URI, headers and body the handler saw.
 */
using System.Net;
using System.Security.Cryptography;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Repositories;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Http.Client;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Http.Exceptions;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Message.Services;
using Microsoft.Extensions.DependencyInjection;

namespace CYRIBEX.TransitAgent.Tests.GardeRen;

/// <summary>
/// The bank transport: the headers of every call, the signature headers of a signed one, and which answers count
/// as errors (any non-2xx, and 202).
/// </summary>
public class BaseHttpClientTests : IClassFixture<GardeRenFixture>
{
    private readonly GardeRenFixture _f;

    public BaseHttpClientTests(GardeRenFixture fixture) => _f = fixture;

    /// <summary>
    /// Stub handler: it keeps the last request and answers every call with the given status and the
    /// body {"id":"7"}.
    /// </summary>
    private sealed class Answer(HttpStatusCode status) : HttpMessageHandler
    {
        public HttpRequestMessage? Request { get; private set; }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Request = request;
            return Task.FromResult(new HttpResponseMessage(status) { Content = new StringContent("{\"id\":\"7\"}") });
        }
    }

    [Theory]
    [InlineData(HttpStatusCode.OK, false)]
    [InlineData(HttpStatusCode.Accepted, true)]
    [InlineData(HttpStatusCode.BadRequest, true)]
    [InlineData(HttpStatusCode.TooManyRequests, true)]
    public async Task SignedPost_CarriesItsHeaders_AndOnlySuccessOtherThan202Passes(HttpStatusCode status, bool fails)
    {
        using var scope = _f.Services.CreateScope();
        var unitOfWork = scope.ServiceProvider.GetRequiredService<IUnitOfWork>();
        var handler = new Answer(status);
        // The base address is never contacted, since the handler answers; it is joined with the
        // path to form the URI checked below.
        var client = new BaseHttpClient(unitOfWork, new HttpClient(handler), "https://127.0.0.1:1/");
        var body = "{\"text\":\"Письмо\"}"u8.ToArray();
        var message = new RequestMessageEntity
        {
            DocumentNumber = "1", Content = body,
            Signs = new() { new RequestMessageSignEntity { Number = 1, CertificateSerialNumber = "0A", Signature = "c2ln" } }
        };
        // The message's single signature (serial "0A", signature "c2ln") becomes the fields that
        // later appear as keyid and inside X-Signature.
        var fields = new SignService().PrepareSignFields(message);

        // The call is started before the branch and awaited in one of two ways; the headers are
        // checked either way, because the handler recorded the request even when the call fails.
        var call = client.PostAsync("/api/internal/v1/mails/incoming", body, message, "token", null, fields);
        if (fails)
            Assert.Equal(status, (await Assert.ThrowsAsync<HttpResponseException>(() => call)).HttpStatusCode);
        else
            Assert.Equal("{\"id\":\"7\"}", System.Text.Encoding.UTF8.GetString((await call).Content));

        var headers = handler.Request!.Headers;
        Assert.Equal("https://127.0.0.1:1/api/internal/v1/mails/incoming", handler.Request.RequestUri!.ToString());
        Assert.Equal("multibank", headers.GetValues("partner-name").Single());
        Assert.Equal("Bearer token", headers.Authorization!.ToString());
        // Content-Digest is the SHA-512 of the body in Base64, wrapped as sha-512=:…: with the
        // colons marking a byte sequence.
        Assert.Equal($"sha-512=:{Convert.ToBase64String(SHA512.HashData(body))}:", headers.GetValues("Content-Digest").Single());
        Assert.Equal("sig1=(\"content-digest\");keyid=\"0A\"", headers.GetValues("X-Signature-Input").Single());
        Assert.Equal("sig1=:c2ln:", headers.GetValues("X-Signature").Single());
        // The body reaches the handler byte for byte as given.
        Assert.Equal(body, await handler.Request.Content!.ReadAsByteArrayAsync());
    }
}
