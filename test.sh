python3 stubs/sqlserver.py `mktemp` 14330 &
dotnet test tests
r=$?
kill %1
dotnet build-server shutdown
exit $r
