// The RTM stand-in (stubs/RtmServer) builds its answers with ProtocolManager and Proto.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("RtmServer")]
