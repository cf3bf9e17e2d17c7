-- Application database update to schema 0.12.
UPDATE [PluginVersions] SET [VERSION] = '0.12' WHERE [CLASS] = 'afff4abe-bc41-43f8-bd27-60bbd039f467';
