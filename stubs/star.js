// Stand-in for the 千里马 app's starfield script (not in this repository): a few white stars.
var c = document.getElementById('stars'), g = c.getContext('2d');
g.fillStyle = '#fff';
for (var i = 0; i < 100; i++) g.fillRect(Math.random() * c.width, Math.random() * c.height, 1, 1);
