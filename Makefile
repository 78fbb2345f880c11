# Builds the library with its tests and example, and runs them under Mono.
# MONO_IOMAP lets the library's backslash paths work.
export MONO_IOMAP = all
RUNNER = $(shell dotnet msbuild tests/Tests.csproj -getProperty:NuGetPackageRoot)xunit.runner.console/2.9.3/tools/net48/xunit.console.exe

.PHONY: test example

# The tests keep the documents folder (HOME) and the registry in a new temporary folder.
test:
	dotnet build tests/Tests.csproj
	scratch=$$(mktemp -d) && HOME=$$scratch MONO_REGISTRY_PATH=$$scratch/registry \
	  mono --debug $(RUNNER) tests/bin/Debug/net48/Tests.dll

example:
	dotnet build example/Example.csproj
	mono --debug example/bin/Debug/net48/Example.exe '$(URL)' $(FILES)
