-- A small model in EA's tables (only the columns that the add-in and the stand-in read).
-- Build it with: sqlite3 sample_model.qea < sample_model.sql
CREATE TABLE t_package (Package_ID INTEGER PRIMARY KEY, Name TEXT, Parent_ID INTEGER NOT NULL DEFAULT 0);
CREATE TABLE t_object (Object_ID INTEGER PRIMARY KEY, Object_Type TEXT, Name TEXT, NType INTEGER NOT NULL DEFAULT 0,
  ea_guid TEXT, Package_ID INTEGER, ParentID INTEGER NOT NULL DEFAULT 0);
CREATE TABLE t_diagram (Diagram_ID INTEGER PRIMARY KEY, Name TEXT, Package_ID INTEGER, ParentID INTEGER NOT NULL DEFAULT 0, Diagram_Type TEXT);
CREATE TABLE t_diagramobjects (Diagram_ID INTEGER, Object_ID INTEGER);
CREATE TABLE t_connector (Connector_ID INTEGER PRIMARY KEY, Name TEXT, Start_Object_ID INTEGER, End_Object_ID INTEGER,
  PDATA1 TEXT, PDATA2 TEXT, PDATA3 TEXT, ea_guid TEXT);
CREATE TABLE t_diagramlinks (DiagramID INTEGER, ConnectorID INTEGER);
CREATE TABLE t_xref (Client TEXT, Type TEXT, Description TEXT);
CREATE TABLE t_operation (Object_ID INTEGER, Name TEXT, Type TEXT);

INSERT INTO t_package VALUES (1, 'Model', 0), (2, 'Lights', 1), (3, 'Controller', 1);

-- Diagram 1, owned by package Lights. NType of a StateNode: 0 initial, 1 choice, 4 final, 5 entry point.
INSERT INTO t_object VALUES
  (10, 'StateNode', 'Initial', 0, '{E0000000-0000-0000-0000-000000000010}', 2, 0),
  (11, 'State', 'Idle', 0, '{E0000000-0000-0000-0000-000000000011}', 2, 0),
  (12, 'State', 'Running', 0, '{E0000000-0000-0000-0000-000000000012}', 2, 0),
  (13, 'State', 'Service', 0, '{E0000000-0000-0000-0000-000000000013}', 2, 0),
  (14, 'StateNode', 'Decide', 1, '{E0000000-0000-0000-0000-000000000014}', 2, 0),
  (15, 'StateNode', 'Done', 4, '{E0000000-0000-0000-0000-000000000015}', 2, 0),
  (20, 'State', 'Red', 0, '{E0000000-0000-0000-0000-000000000020}', 2, 12),
  (21, 'State', 'Yellow', 0, '{E0000000-0000-0000-0000-000000000021}', 2, 12),
  (22, 'State', 'Green', 0, '{E0000000-0000-0000-0000-000000000022}', 2, 12),
  (23, 'Synchronization', 'Split', 0, '{E0000000-0000-0000-0000-000000000023}', 2, 12),
  (24, 'State', 'Walk', 0, '{E0000000-0000-0000-0000-000000000024}', 2, 12),
  (25, 'State', 'Blink', 0, '{E0000000-0000-0000-0000-000000000025}', 2, 12),
  (26, 'State', 'Stop', 0, '{E0000000-0000-0000-0000-000000000026}', 2, 12),
  (27, 'Synchronization', 'Meet', 0, '{E0000000-0000-0000-0000-000000000027}', 2, 12),
  (30, 'StateNode', 'In', 5, '{E0000000-0000-0000-0000-000000000030}', 2, 13),
  (31, 'State', 'Check', 0, '{E0000000-0000-0000-0000-000000000031}', 2, 13),
  (32, 'State', 'Repair', 0, '{E0000000-0000-0000-0000-000000000032}', 2, 13);
INSERT INTO t_diagram VALUES (1, 'Traffic light', 2, 0, 'Statechart'), (3, 'Overview', 1, 0, 'Logical');
INSERT INTO t_diagramobjects SELECT 1, Object_ID FROM t_object WHERE Package_ID = 2;

-- Running has two partitions; each of its states names its partition's GUID.
INSERT INTO t_xref VALUES
  ('{E0000000-0000-0000-0000-000000000012}', 'element property',
   '@PAR;Name=left;Size=150;GUID={A0000000-0000-0000-0000-000000000001};@ENDPAR;@PAR;Name=right;Size=150;GUID={A0000000-0000-0000-0000-000000000002};@ENDPAR;');
INSERT INTO t_xref SELECT ea_guid, 'element property',
  '@PROP=@NAME=partition@ENDNAME;@TYPE=Partition@ENDTYPE;@VALU={A0000000-0000-0000-0000-00000000000' || (CASE WHEN Object_ID < 23 THEN 1 ELSE 2 END) || '}@ENDVALU;@ENDPROP;'
  FROM t_object WHERE ParentID = 12 AND Object_Type = 'State';
INSERT INTO t_xref VALUES
  ('{E0000000-0000-0000-0000-000000000023}', 'element property', '@PROP=@NAME=kind@ENDNAME;@TYPE=ForkJoinKind@ENDTYPE;@VALU=fork@ENDVALU;@ENDPROP;'),
  ('{E0000000-0000-0000-0000-000000000027}', 'element property', '@PROP=@NAME=kind@ENDNAME;@TYPE=ForkJoinKind@ENDTYPE;@VALU=join@ENDVALU;@ENDPROP;'),
  ('{C0000000-0000-0000-0000-000000000105}', 'connector property', '@PROP=@NAME=kind@ENDNAME;@TYPE=TransitionKind@ENDTYPE;@VALU=local@ENDVALU;@ENDPROP;');

INSERT INTO t_operation VALUES (11, 'on_enter', 'entry'), (11, 'blink', 'do'), (11, 'lamp_off', 'exit'),
  (13, 'open_cover', 'entry'), (13, 'close_cover', 'exit');

-- Transitions: name, source, target, events (PDATA1), guard (PDATA2), behavior (PDATA3).
INSERT INTO t_connector VALUES
  (100, NULL, 10, 11, NULL, NULL, NULL, '{C0000000-0000-0000-0000-000000000100}'),
  (101, 'start', 11, 12, 'a, b', NULL, NULL, '{C0000000-0000-0000-0000-000000000101}'),
  (102, 'stop', 12, 14, 'c', NULL, NULL, '{C0000000-0000-0000-0000-000000000102}'),
  (103, 'repair', 14, 13, NULL, 'this->broken', NULL, '{C0000000-0000-0000-0000-000000000103}'),
  (104, 'fixed', 13, 11, 'done', NULL, 'Logger::log', '{C0000000-0000-0000-0000-000000000104}'),
  (105, 'refresh', 13, 31, 'c', NULL, NULL, '{C0000000-0000-0000-0000-000000000105}'),
  (106, NULL, 30, 31, NULL, NULL, NULL, '{C0000000-0000-0000-0000-000000000106}'),
  (107, 'next', 31, 32, 'b', NULL, NULL, '{C0000000-0000-0000-0000-000000000107}'),
  (108, 'next', 20, 23, NULL, NULL, NULL, '{C0000000-0000-0000-0000-000000000108}'),
  (109, NULL, 23, 21, NULL, NULL, NULL, '{C0000000-0000-0000-0000-000000000109}'),
  (110, NULL, 23, 22, NULL, NULL, NULL, '{C0000000-0000-0000-0000-000000000110}'),
  (111, NULL, 24, 27, NULL, NULL, NULL, '{C0000000-0000-0000-0000-000000000111}'),
  (112, NULL, 25, 27, NULL, NULL, NULL, '{C0000000-0000-0000-0000-000000000112}'),
  (113, NULL, 27, 26, NULL, NULL, NULL, '{C0000000-0000-0000-0000-000000000113}'),
  (114, NULL, 14, 15, NULL, NULL, NULL, '{C0000000-0000-0000-0000-000000000114}');
INSERT INTO t_diagramlinks SELECT 1, Connector_ID FROM t_connector;

-- Diagram 2, owned by the state machine DeviceSM inside the class Device.
INSERT INTO t_object VALUES
  (40, 'Class', 'Device', 0, '{E0000000-0000-0000-0000-000000000040}', 3, 0),
  (41, 'StateMachine', 'DeviceSM', 0, '{E0000000-0000-0000-0000-000000000041}', 3, 40),
  (42, 'StateNode', 'Start', 0, '{E0000000-0000-0000-0000-000000000042}', 3, 41),
  (43, 'State', 'Off', 0, '{E0000000-0000-0000-0000-000000000043}', 3, 41),
  (44, 'State', 'On', 0, '{E0000000-0000-0000-0000-000000000044}', 3, 41);
INSERT INTO t_diagram VALUES (2, 'Device behavior', 3, 41, 'Statechart');
INSERT INTO t_diagramobjects SELECT 2, Object_ID FROM t_object WHERE Package_ID = 3 AND Object_ID > 40;
INSERT INTO t_connector VALUES
  (120, NULL, 42, 43, NULL, NULL, NULL, '{C0000000-0000-0000-0000-000000000120}'),
  (121, 'switch_on', 43, 44, 'power', NULL, NULL, '{C0000000-0000-0000-0000-000000000121}'),
  (122, 'switch_off', 44, 43, 'power', NULL, NULL, '{C0000000-0000-0000-0000-000000000122}');
INSERT INTO t_diagramlinks SELECT 2, Connector_ID FROM t_connector WHERE Connector_ID >= 120;
