#!/bin/sh
# Stand-in part of the worker product: the payload start file that the Deploy stand-in
# (stubs/Deploy/Deploy) runs at install, so the worker of this folder is the service's process.
exec ./Telbezo.Deploy.Worker
