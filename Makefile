STUB = stubs/libNMCLIB04.so
# Absolute, since the test host runs in another folder.
export LD_LIBRARY_PATH := $(CURDIR)/stubs

$(STUB): stubs/NMCLIB04.c
	gcc -shared -fPIC -o $@ $<

test: $(STUB)
	xvfb-run -a dotnet test tests

run: $(STUB)
	dotnet build src
	mono src/bin/Debug/net48/PICSTEPVCExample.exe

.PHONY: test run
