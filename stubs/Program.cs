// Stand-in for the remote IoT device-management service: starts it on http://localhost:11006
// unless --urls says otherwise.
Stubs.StandIn.Build(args).Run();
