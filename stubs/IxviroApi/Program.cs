// Stand-in for the IXVIRO back end (REST API, token refresh, web portal pages) and AWS Secrets Manager: entry point.
IxviroApi.IxviroApiServer.Build(args).Run();
