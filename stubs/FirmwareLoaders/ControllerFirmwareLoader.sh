#!/bin/sh
# Stand-in for the maker's firmware loader program (not to be had here; it writes firmware to a
# controller, a device). The frame starts it from the FirmwareLoaders folder of the root; it only
# notes that it was started, in started.log of its working folder.
echo "$(date '+%F %T') controller firmware loader started $*" >> started.log
