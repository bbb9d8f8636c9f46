#!/bin/sh
# Sample data: a file of the sample product that runs, as in
# `Telbezo.Deploy.Worker --download sample-x64 --execute show-settings.sh`: it prints the settings
# that the server transformed for the folder it runs in.
cat appsettings.json
