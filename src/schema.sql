CREATE TABLE tempGMSAT (num_doc int, uuidsat varchar(36), xmlsat ntext);
CREATE TABLE USUARIOS (usuario varchar(50), clave varchar(50), nombre varchar(100));
