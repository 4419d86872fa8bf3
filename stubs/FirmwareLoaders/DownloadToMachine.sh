#!/bin/sh
# Stand-in for the maker's download-to-machine program (not to be had here; it downloads a
# project to a machine, a device). The start page starts it as DownLoadToMachine.xml names it; it
# only notes that it was started, in started.log of its working folder.
echo "$(date '+%F %T') download to machine started $*" >> started.log
