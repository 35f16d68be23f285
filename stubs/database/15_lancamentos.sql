-- The Principal module's columns that the entries and transfers read: whether an organisational unit is active.

ALTER TABLE Principal_UnidadesOrganizacionais ADD COLUMN Ativo TINYINT(1) NOT NULL DEFAULT 1;
