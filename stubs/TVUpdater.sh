#!/bin/sh
# Stands in for TV Movie's updater (TVUpdater.exe), which refreshes the ClickFinder database:
# it does nothing and reports success, as the real updater does after an update.
exit 0
