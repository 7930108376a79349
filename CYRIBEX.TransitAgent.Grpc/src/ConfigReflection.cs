#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
using st = global::System;
using Grpc.Core;

/// <summary>Holder for reflection information generated from config.proto</summary>
public static class ConfigReflection {

#region Descriptor
/// <summary>File descriptor for config.proto</summary>
public static pbr::FileDescriptor Descriptor {
// Returns the field set in the static constructor. Because that constructor runs before this
// getter is first reached, the getter does not see an unset field unless the constructor threw. If
// it threw, every later access to the class raises TypeInitializationException instead.
get { return descriptor; }
}
/// <summary>
/// Assigned in exactly one place, the static constructor, and never reassigned, so every caller
/// shares the same descriptor instance.
/// </summary>
private static pbr::FileDescriptor descriptor;

/// <summary>
/// DebuggerNonUserCode tells the debugger to treat this constructor as non-user code, so stepping
/// with "Just My Code" passes over it.
/// </summary>
[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
static ConfigReflection() {
// The concatenated literal is one Base64 string. FromBase64String throws FormatException if it is
// malformed, and that failure would surface as a TypeInitializationException on first use of
// ConfigReflection. The resulting bytes are the serialized descriptor that the next statement
// parses.
byte[] descriptorData = global::System.Convert.FromBase64String(
"Cgxjb25maWcucHJvdG8aG2dvb2dsZS9wcm90b2J1Zi9lbXB0eS5wcm90byIq" +
"ChRBZGFwdGVyQ29uZmlnUmVxdWVzdBISCgphZGFwdGVyX2lkGAEgASgFIoYB" +
"ChVBZGFwdGVyQ29uZmlnUmVzcG9uc2USEgoKYWRhcHRlcl9pZBgBIAEoBRIN" +
"CgV0aXRsZRgCIAEoCRIOCgZjb25maWcYAyABKAwSKQoJdGVtcGxhdGVzGAQg" +
"AygLMhYuQWRhcHRlckNvbmZpZ1RlbXBsYXRlEg8KB3ZlcnNpb24YBSABKAki" +
"KwoVQWRhcHRlck1ldHJpY3NSZXF1ZXN0EhIKCmFkYXB0ZXJfaWQYASABKAUi" +
"TAoWQWRhcHRlck1ldHJpY3NSZXNwb25zZRISCgphZGFwdGVyX2lkGAEgASgF" +
"Eg0KBXRpdGxlGAIgASgJEg8KB21ldHJpY3MYAyABKAwiMwoNQ29uZmlnUmVx" +
"dWVzdBISCgphZGFwdGVyX2lkGAEgASgFEg4KBmNvbmZpZxgCIAEoDCKxAQoV" +
"R2F0ZXdheUNvbmZpZ1Jlc3BvbnNlEg0KBXRpdGxlGAEgASgJEg4KBmNvbmZp" +
"ZxgCIAEoDBIeCgZzdGF0dXMYAyABKA4yDi5BZGFwdGVyU3RhdHVzEikKCXRl" +
"bXBsYXRlcxgEIAMoCzIWLkFkYXB0ZXJDb25maWdUZW1wbGF0ZRIdCgZyb3V0" +
"ZXMYBSADKAsyDS5BZGFwdGVyUm91dGUSDwoHdmVyc2lvbhgGIAEoCSIpChZH" +
"YXRld2F5TWV0cmljc1Jlc3BvbnNlEg8KB21ldHJpY3MYASABKAwinQEKDEFk" +
"YXB0ZXJSb3V0ZRISCgphZGFwdGVyX2lkGAEgASgFEg0KBXRpdGxlGAIgASgJ" +
"Eg4KBmNvbmZpZxgDIAEoDBIeCgZzdGF0dXMYBCABKA4yDi5BZGFwdGVyU3Rh" +
"dHVzEikKCXRlbXBsYXRlcxgFIAMoCzIWLkFkYXB0ZXJDb25maWdUZW1wbGF0" +
"ZRIPCgd2ZXJzaW9uGAYgASgJIjgKFUFkYXB0ZXJDb25maWdUZW1wbGF0ZRIN" +
"CgV0aXRsZRgBIAEoCRIQCgh0ZW1wbGF0ZRgCIAEoDCKdAQoLQWRhcHRlcklu" +
"Zm8SEgoKYWRhcHRlcl9pZBgBIAEoBRINCgV0aXRsZRgCIAEoCRIQCghlbl90" +
"aXRsZRgDIAEoCRIPCgdhZGRyZXNzGAQgASgJEhUKDWlzX2NvbmZpZ3VyZWQY" +
"BSABKAgSGgoSY29uZmlndXJhdGlvbl9wb3J0GAYgASgJEhUKDWV4Y2hhbmdl" +
"X3BvcnQYByABKAkiKAoSUGluZ0FkYXB0ZXJSZXF1ZXN0EhIKCmFkYXB0ZXJf" +
"aWQYASABKAUiLgoMUGluZ1Jlc3BvbnNlEh4KBnN0YXR1cxgBIAEoDjIOLkFk" +
"YXB0ZXJTdGF0dXMiKwoVUmVzdGFydEFkYXB0ZXJSZXF1ZXN0EhIKCmFkYXB0" +
"ZXJfaWQYASABKAUiIAoKTG9nUmVxdWVzdBISCgphZGFwdGVyX2lkGAEgASgF" +
"Ii4KC0xvZ1Jlc3BvbnNlEhEKCWZpbGVfbmFtZRgBIAEoCRIMCgRibG9iGAIg" +
"ASgMIiIKD1ZlcnNpb25SZXNwb25zZRIPCgd2ZXJzaW9uGAEgASgJKmMKDUFk" +
"YXB0ZXJTdGF0dXMSGgoWQURBUFRFUl9TVEFUVVNfVU5LTk9XThAAEhoKFkFE" +
"QVBURVJfU1RBVFVTX1BFTkRJTkcQARIaChZBREFQVEVSX1NUQVRVU19SVU5O" +
"SU5HEAIyvwcKG0dhdGV3YXlDb25maWd1cmF0aW9uU2VydmljZRJCChBHZXRH" +
"YXRld2F5Q29uZmlnEhYuZ29vZ2xlLnByb3RvYnVmLkVtcHR5GhYuR2F0ZXdh" +
"eUNvbmZpZ1Jlc3BvbnNlEjoKEFNldEdhdGV3YXlDb25maWcSDi5Db25maWdS" +
"ZXF1ZXN0GhYuZ29vZ2xlLnByb3RvYnVmLkVtcHR5EjQKC1BpbmdHYXRld2F5" +
"EhYuZ29vZ2xlLnByb3RvYnVmLkVtcHR5Gg0uUGluZ1Jlc3BvbnNlEkAKDlJl" +
"c3RhcnRHYXRld2F5EhYuZ29vZ2xlLnByb3RvYnVmLkVtcHR5GhYuZ29vZ2xl" +
"LnByb3RvYnVmLkVtcHR5EjUKDUdldEdhdGV3YXlMb2cSFi5nb29nbGUucHJv" +
"dG9idWYuRW1wdHkaDC5Mb2dSZXNwb25zZRI9ChFHZXRHYXRld2F5VmVyc2lv" +
"bhIWLmdvb2dsZS5wcm90b2J1Zi5FbXB0eRoQLlZlcnNpb25SZXNwb25zZRJE" +
"ChFHZXRHYXRld2F5TWV0cmljcxIWLmdvb2dsZS5wcm90b2J1Zi5FbXB0eRoX" +
"LkdhdGV3YXlNZXRyaWNzUmVzcG9uc2USQAoYU2VuZEFkYXB0ZXJJbmZvVG9H" +
"YXRld2F5EgwuQWRhcHRlckluZm8aFi5nb29nbGUucHJvdG9idWYuRW1wdHkS" +
"QQoQR2V0QWRhcHRlckNvbmZpZxIVLkFkYXB0ZXJDb25maWdSZXF1ZXN0GhYu" +
"QWRhcHRlckNvbmZpZ1Jlc3BvbnNlEjoKEFNldEFkYXB0ZXJDb25maWcSDi5D" +
"b25maWdSZXF1ZXN0GhYuZ29vZ2xlLnByb3RvYnVmLkVtcHR5EkQKE1JlbW92" +
"ZUFkYXB0ZXJDb25maWcSFS5BZGFwdGVyQ29uZmlnUmVxdWVzdBoWLmdvb2ds" +
"ZS5wcm90b2J1Zi5FbXB0eRIxCgtQaW5nQWRhcHRlchITLlBpbmdBZGFwdGVy" +
"UmVxdWVzdBoNLlBpbmdSZXNwb25zZRJACg5SZXN0YXJ0QWRhcHRlchIWLlJl" +
"c3RhcnRBZGFwdGVyUmVxdWVzdBoWLmdvb2dsZS5wcm90b2J1Zi5FbXB0eRIq" +
"Cg1HZXRBZGFwdGVyTG9nEgsuTG9nUmVxdWVzdBoMLkxvZ1Jlc3BvbnNlEkQK" +
"EUdldEFkYXB0ZXJNZXRyaWNzEhYuQWRhcHRlck1ldHJpY3NSZXF1ZXN0Ghcu" +
"QWRhcHRlck1ldHJpY3NSZXNwb25zZWIGcHJvdG8z");
// FromGeneratedCode pairs the entries of the nested GeneratedClrTypeInfo array with the messages
// in the descriptor bytes by position, so reordering, adding or dropping an entry would attach
// parsers and property names to the wrong message. Each name array lists CLR property names in
// field order. For example, AdapterInfo has seven names, from AdapterId through ExchangePort, and
// VersionResponse has one. In the outer call, AdapterStatus is the only top-level enum and the
// null means no extensions. In each message entry, the four nulls mean no oneofs, nested enums,
// extensions or nested messages.
descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.EmptyReflection.Descriptor, },
new pbr::GeneratedClrTypeInfo(new[] {typeof(global::AdapterStatus), }, null, new pbr::GeneratedClrTypeInfo[] {
new pbr::GeneratedClrTypeInfo(typeof(global::AdapterConfigRequest), global::AdapterConfigRequest.Parser, new[]{ "AdapterId" }, null, null, null, null),
new pbr::GeneratedClrTypeInfo(typeof(global::AdapterConfigResponse), global::AdapterConfigResponse.Parser, new[]{ "AdapterId", "Title", "Config", "Templates", "Version" }, null, null, null, null),
new pbr::GeneratedClrTypeInfo(typeof(global::AdapterMetricsRequest), global::AdapterMetricsRequest.Parser, new[]{ "AdapterId" }, null, null, null, null),
new pbr::GeneratedClrTypeInfo(typeof(global::AdapterMetricsResponse), global::AdapterMetricsResponse.Parser, new[]{ "AdapterId", "Title", "Metrics" }, null, null, null, null),
new pbr::GeneratedClrTypeInfo(typeof(global::ConfigRequest), global::ConfigRequest.Parser, new[]{ "AdapterId", "Config" }, null, null, null, null),
new pbr::GeneratedClrTypeInfo(typeof(global::GatewayConfigResponse), global::GatewayConfigResponse.Parser, new[]{ "Title", "Config", "Status", "Templates", "Routes", "Version" }, null, null, null, null),
new pbr::GeneratedClrTypeInfo(typeof(global::GatewayMetricsResponse), global::GatewayMetricsResponse.Parser, new[]{ "Metrics" }, null, null, null, null),
new pbr::GeneratedClrTypeInfo(typeof(global::AdapterRoute), global::AdapterRoute.Parser, new[]{ "AdapterId", "Title", "Config", "Status", "Templates", "Version" }, null, null, null, null),
new pbr::GeneratedClrTypeInfo(typeof(global::AdapterConfigTemplate), global::AdapterConfigTemplate.Parser, new[]{ "Title", "Template" }, null, null, null, null),
new pbr::GeneratedClrTypeInfo(typeof(global::AdapterInfo), global::AdapterInfo.Parser, new[]{ "AdapterId", "Title", "EnTitle", "Address", "IsConfigured", "ConfigurationPort", "ExchangePort" }, null, null, null, null),
new pbr::GeneratedClrTypeInfo(typeof(global::PingAdapterRequest), global::PingAdapterRequest.Parser, new[]{ "AdapterId" }, null, null, null, null),
new pbr::GeneratedClrTypeInfo(typeof(global::PingResponse), global::PingResponse.Parser, new[]{ "Status" }, null, null, null, null),
new pbr::GeneratedClrTypeInfo(typeof(global::RestartAdapterRequest), global::RestartAdapterRequest.Parser, new[]{ "AdapterId" }, null, null, null, null),
new pbr::GeneratedClrTypeInfo(typeof(global::LogRequest), global::LogRequest.Parser, new[]{ "AdapterId" }, null, null, null, null),
new pbr::GeneratedClrTypeInfo(typeof(global::LogResponse), global::LogResponse.Parser, new[]{ "FileName", "Blob" }, null, null, null, null),
new pbr::GeneratedClrTypeInfo(typeof(global::VersionResponse), global::VersionResponse.Parser, new[]{ "Version" }, null, null, null, null)
}));
}
#endregion

}
#endregion
