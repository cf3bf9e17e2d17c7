-- The statements of the log upload (006 LogUploadOperation), in the order PanelConnection.GetSql reads them by
-- name: fetcher_ac2500bse, fetcher_createInsert, fetcher_readLog, fetcher_updateInfo, fetcher_resetInfo,
-- fetcher_isUsed. Written on the Events and LogFetchInfo tables of 051, with the parameters the operation binds.

-- Whether the events of the panel are uploaded in bulk (LogUploadOperation.IsBulkSupportEvents): once an upload
-- has kept how far it read the event log of the panel (051 LogFetchInfo), the next one reads only the events after
-- it, and before that each event read is checked against those the database holds (fetcher_isUsed).
SELECT COUNT(*) FROM (SELECT TOP (@countLimit) LastIndex FROM LogFetchInfo WHERE DeviceId = @panelId AND LastIndex IS NOT NULL) AS Fetched
GO
-- One event of the event log of the panel into the event log the log view reads (051 Events, 005 LogControl):
-- its time, its place in the log of the panel, its code as the event type, its state, group, number and point
-- as the Ccr, Category, UserId and Room, its details and card number (LogUploadOperation.CreateLogsInsertCommand).
INSERT INTO Events (DeviceId, EventTime, PanelEventId, EventType, Ccr, Category, UserId, Room, EventDetails, CardNo)
VALUES (@panelId, @alterDateTime, @panelEvId, @code, @state, @pGroupNo, @aipoNo, @kouten, @details, @cardData)
GO
-- How far the last upload read the event log of the panel (LogUploadOperation.READ_LAST_UPDATE_TIME).
SELECT LastIndex FROM LogFetchInfo WHERE DeviceId = @panelId
GO
-- After the event log of the panel is read (LogUploadOperation.UPDATE_LOG_FETCH_INFO): the read goes up to the
-- newest place in the log of the panel the database holds an event of.
UPDATE LogFetchInfo SET LastIndex = (SELECT TOP (@countLimit) PanelEventId FROM Events WHERE DeviceId = @panelId ORDER BY PanelEventId DESC)
WHERE DeviceId = @panelId
GO
-- Before the event log of the panel is read (LogUploadOperation.RESET_LOG_FETCH_INFO): a panel with no fetch
-- information gets it, with nothing read yet.
IF NOT EXISTS (SELECT DeviceId FROM LogFetchInfo WHERE DeviceId = @panelId)
    INSERT INTO LogFetchInfo (DeviceId, LastIndex) VALUES (@panelId, NULL)
GO
-- How many events the database holds of this place in the event log of the panel (LogUploadOperation.IS_USED).
SELECT COUNT(*) FROM Events WHERE DeviceId = @panelId AND PanelEventId = @panelEvId
