-- Stand-in table and procedures of the maker's Principal module: the global parameters of an organisational unit
-- (ParametrosGlobais).

CREATE TABLE Principal_ParametrosGlobais (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    Principal_UnidadeOrganizacionalId CHAR(36) NOT NULL UNIQUE,
    NumeracaoServicoUnificada TINYINT(1) NOT NULL DEFAULT 0
);

DELIMITER //

CREATE PROCEDURE Principal_ParametrosGlobais_Get(IN Principal_UnidadeOrganizacionalId CHAR(36))
BEGIN
    SELECT g.Id, g.Principal_UnidadeOrganizacionalId, g.NumeracaoServicoUnificada
    FROM Principal_ParametrosGlobais g
    WHERE g.Principal_UnidadeOrganizacionalId = Principal_UnidadeOrganizacionalId;
END //

CREATE PROCEDURE Principal_ParametrosGlobais_Add(IN Id CHAR(36), IN Principal_UnidadeOrganizacionalId CHAR(36),
    IN NumeracaoServicoUnificada TINYINT(1))
BEGIN
    INSERT INTO Principal_ParametrosGlobais (Id, Principal_UnidadeOrganizacionalId, NumeracaoServicoUnificada)
    VALUES (Id, Principal_UnidadeOrganizacionalId, NumeracaoServicoUnificada);
END //

CREATE PROCEDURE Principal_ParametrosGlobais_Update(IN Principal_UnidadeOrganizacionalId CHAR(36),
    IN NumeracaoServicoUnificada TINYINT(1))
BEGIN
    UPDATE Principal_ParametrosGlobais g
    SET g.NumeracaoServicoUnificada = NumeracaoServicoUnificada
    WHERE g.Principal_UnidadeOrganizacionalId = Principal_UnidadeOrganizacionalId;
END //

DELIMITER ;
