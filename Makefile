# Builds the library with its tests and example, and the winhttp.dll stand-in; runs them under Mono.
# MONO_IOMAP lets the library's backslash paths work; LD_LIBRARY_PATH lets Mono find the stand-in.
export MONO_IOMAP = all
export LD_LIBRARY_PATH := $(CURDIR)/stubs:$(LD_LIBRARY_PATH)

.PHONY: test example

stubs/libwinhttp.so: stubs/winhttp.c
	gcc -shared -fPIC -Wall -o $@ $< -lcurl -l:libpacparser.so.1

# The tests keep the documents folder (HOME) and the registry in a new temporary folder.
test: stubs/libwinhttp.so
	dotnet build tests/Tests.csproj
	packages=$$(dotnet msbuild tests/Tests.csproj -getProperty:NuGetPackageRoot) && scratch=$$(mktemp -d) && \
	  HOME=$$scratch MONO_REGISTRY_PATH=$$scratch/registry \
	  mono --debug $${packages}xunit.runner.console/2.9.3/tools/net48/xunit.console.exe tests/bin/Debug/net48/Tests.dll

example: stubs/libwinhttp.so
	dotnet build example/Example.csproj
	mono --debug example/bin/Debug/net48/Example.exe '$(URL)' $(FILES)
